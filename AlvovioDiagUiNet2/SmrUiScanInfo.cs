using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The details of one scanned file, filled in by its view model, with a button that shows
    /// the file in its folder when it can be found.
    /// </summary>
    public class SmrUiScanInfo : SdForm
    {
        internal TableLayoutPanel InfoTable;
        internal Panel ButtonPanel;
        internal Button LocateButton;
        internal Button CloseButton;

        public SmrUiScanInfo()
        {
            InfoTable = new TableLayoutPanel();
            ButtonPanel = new Panel();
            LocateButton = new Button();
            CloseButton = new Button();
            ButtonPanel.SuspendLayout();
            SuspendLayout();

            InfoTable.ColumnCount = 1;
            InfoTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            InfoTable.Dock = DockStyle.Fill;
            InfoTable.GrowStyle = TableLayoutPanelGrowStyle.AddRows;

            LocateButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            LocateButton.Location = new Point(430, 8);
            LocateButton.Size = new Size(75, 23);
            LocateButton.UseVisualStyleBackColor = true;
            LocateButton.Click += new EventHandler(LocateButton_Click);

            CloseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            CloseButton.DialogResult = DialogResult.OK;
            CloseButton.Location = new Point(511, 8);
            CloseButton.Size = new Size(75, 23);
            CloseButton.UseVisualStyleBackColor = true;

            ButtonPanel.Controls.Add(LocateButton);
            ButtonPanel.Controls.Add(CloseButton);
            ButtonPanel.Dock = DockStyle.Bottom;
            ButtonPanel.Size = new Size(598, 40);

            AcceptButton = CloseButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(598, 460);
            Controls.Add(InfoTable);
            Controls.Add(ButtonPanel);
            MinimizeBox = false;
            Name = "SmrUiScanInfo";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ButtonPanel.ResumeLayout(false);
            ResumeLayout(false);

            Load += new EventHandler(SmrUiScanInfo_Load);
        }

        SMRUiScanInfoViewModel ViewModel
        {
            get { return DataContext as SMRUiScanInfoViewModel; }
        }

        void SmrUiScanInfo_Load(object sender, EventArgs e)
        {
            Text = ViewModel.FileName;
            LocateButton.Text = GetTranslation("Locate_LT");
            CloseButton.Text = GetTranslation("Close_LT");
            LocateButton.Visible = ViewModel.CanLocate;
            ViewModel.CreateInfoTable(InfoTable);
        }

        void LocateButton_Click(object sender, EventArgs e)
        {
            ViewModel.Locate();
        }
    }
}
