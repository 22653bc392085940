using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The home view of a tool window: the headings, then a row per button of the tool with its
    /// image, title, info and check box. Clicking the image or title runs the button.
    /// </summary>
    public class SMRUiMain : SdUserControl
    {
        internal Label Title1Label;
        internal Label Title2Label;
        internal FlowLayoutPanel ButtonPanel;
        ToolTip _ToolTip = new ToolTip();

        public SMRUiMain()
        {
            Title1Label = new Label();
            Title2Label = new Label();
            ButtonPanel = new FlowLayoutPanel();
            SuspendLayout();

            Title1Label.AutoSize = true;
            Title1Label.Dock = DockStyle.Top;
            Title1Label.Font = new Font(Font.FontFamily, 11F, FontStyle.Bold);
            Title1Label.Padding = new Padding(6);

            Title2Label.AutoSize = true;
            Title2Label.Dock = DockStyle.Top;
            Title2Label.Padding = new Padding(6);

            ButtonPanel.AutoSize = true;
            ButtonPanel.Dock = DockStyle.Top;
            ButtonPanel.FlowDirection = FlowDirection.TopDown;
            ButtonPanel.WrapContents = false;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            Controls.Add(ButtonPanel);
            Controls.Add(Title2Label);
            Controls.Add(Title1Label);
            Name = "SMRUiMain";
            Size = new Size(480, 320);
            ResumeLayout(false);
            PerformLayout();

            Load += new EventHandler(SMRUiMain_Load);
        }

        void SMRUiMain_Load(object sender, EventArgs e)
        {
            SMRUiMainViewModel viewModel = DataContext as SMRUiMainViewModel;
            Title1Label.Text = GetTranslation(viewModel.Title1);
            Title2Label.Text = GetTranslation(viewModel.Title2);

            ButtonPanel.Controls.Clear();
            if (viewModel.ButtonList == null)
            {
                return;
            }
            foreach (SMRHomePageButton button in viewModel.ButtonList)
            {
                ButtonPanel.Controls.Add(CreateRow(button));
            }
        }

        Control CreateRow(SMRHomePageButton button)
        {
            TableLayoutPanel row = new TableLayoutPanel();
            row.AutoSize = true;
            row.ColumnCount = 2;
            row.Margin = new Padding(6);

            PictureBox image = new PictureBox();
            image.Image = SdBitmap.GetBitMap("Alvovio.Diag.Ui.Net2.Images." + button.ImageSource);
            image.Size = new Size(48, 48);
            image.SizeMode = PictureBoxSizeMode.Zoom;
            image.Cursor = Cursors.Hand;
            image.Click += (sender, e) => button.Clicked();
            row.Controls.Add(image, 0, 0);
            row.SetRowSpan(image, 3);

            LinkLabel title = new LinkLabel();
            title.AutoSize = true;
            title.Font = new Font(Font, FontStyle.Bold);
            title.Text = button.Title;
            title.LinkClicked += (sender, e) => button.Clicked();
            row.Controls.Add(title, 1, 0);

            Label info = new Label();
            info.AutoSize = true;
            info.Text = button.Info;
            row.Controls.Add(info, 1, 1);

            if (button.HasCheckBox)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.AutoSize = true;
                checkBox.Text = (button.CheckBoxText1 + " " + button.CheckBoxText2).Trim();
                checkBox.Checked = button.IsCheckBoxChecked;
                checkBox.Enabled = button.IsCheckBoxEnabled;
                checkBox.CheckedChanged += (sender, e) => button.IsCheckBoxChecked = checkBox.Checked;
                button.CheckBoxUpdated += (sender, e) => checkBox.Checked = button.IsCheckBoxChecked;
                if (button.CheckBoxToolTip != null)
                {
                    _ToolTip.SetToolTip(checkBox, button.CheckBoxToolTip);
                }
                row.Controls.Add(checkBox, 1, 2);
            }
            return row;
        }
    }
}
