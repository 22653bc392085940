using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The options products add to the coming scan: one group per product UI extension, holding
    /// the controls it made. Continue keeps them, Cancel drops them.
    /// </summary>
    public class ScanOptions : SdForm
    {
        internal FlowLayoutPanel OptionsPanel;
        internal Button ContinueButton;
        internal Button CancelButtonControl;
        internal Panel ButtonPanel;

        public ScanOptions()
        {
            OptionsPanel = new FlowLayoutPanel();
            ButtonPanel = new Panel();
            ContinueButton = new Button();
            CancelButtonControl = new Button();
            ButtonPanel.SuspendLayout();
            SuspendLayout();

            OptionsPanel.AutoScroll = true;
            OptionsPanel.Dock = DockStyle.Fill;
            OptionsPanel.FlowDirection = FlowDirection.TopDown;
            OptionsPanel.WrapContents = false;
            OptionsPanel.Name = "OptionsPanel";

            ContinueButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            ContinueButton.Location = new Point(346, 8);
            ContinueButton.Size = new Size(75, 23);
            ContinueButton.Text = "Continue";
            ContinueButton.UseVisualStyleBackColor = true;
            ContinueButton.Click += new EventHandler(ContinueButton_Click);

            CancelButtonControl.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            CancelButtonControl.Location = new Point(427, 8);
            CancelButtonControl.Size = new Size(75, 23);
            CancelButtonControl.Text = "Cancel";
            CancelButtonControl.UseVisualStyleBackColor = true;
            CancelButtonControl.Click += new EventHandler(CancelButtonControl_Click);

            ButtonPanel.Controls.Add(ContinueButton);
            ButtonPanel.Controls.Add(CancelButtonControl);
            ButtonPanel.Dock = DockStyle.Bottom;
            ButtonPanel.Size = new Size(514, 40);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(514, 360);
            Controls.Add(OptionsPanel);
            Controls.Add(ButtonPanel);
            MinimizeBox = false;
            Name = "ScanOptions";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Scan Options";
            ButtonPanel.ResumeLayout(false);
            ResumeLayout(false);

            Load += new EventHandler(ScanOptions_Load);
        }

        ScanOptionViewModel ViewModel
        {
            get { return DataContext as ScanOptionViewModel; }
        }

        void ScanOptions_Load(object sender, EventArgs e)
        {
            foreach (ScanUiExt scanUiExt in ViewModel.ScanUiExtList)
            {
                GroupBox group = new GroupBox();
                group.AutoSize = true;
                group.Text = scanUiExt.DisplayName;
                group.Width = OptionsPanel.ClientSize.Width - 24;

                FlowLayoutPanel content = new FlowLayoutPanel();
                content.AutoSize = true;
                content.Dock = DockStyle.Fill;
                content.FlowDirection = FlowDirection.TopDown;
                foreach (object uiControl in scanUiExt.UiUserControlList)
                {
                    Control control = uiControl as Control;
                    if (control != null)
                    {
                        content.Controls.Add(control);
                    }
                }
                group.Controls.Add(content);
                OptionsPanel.Controls.Add(group);
            }
        }

        void ContinueButton_Click(object sender, EventArgs e)
        {
            ViewModel.ContinueButtonClicked();
        }

        void CancelButtonControl_Click(object sender, EventArgs e)
        {
            ViewModel.CancelButtonClicked();
        }
    }
}
