using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// What the scans found: a line of text and a link to each reports page that has reports.
    /// </summary>
    public class ScanStatus : SdUserControl
    {
        internal Label StatusLabel;
        internal FlowLayoutPanel LinkPanel;

        public ScanStatus()
        {
            StatusLabel = new Label();
            LinkPanel = new FlowLayoutPanel();
            SuspendLayout();

            StatusLabel.AutoSize = true;
            StatusLabel.Dock = DockStyle.Top;
            StatusLabel.Name = "StatusLabel";

            LinkPanel.AutoSize = true;
            LinkPanel.Dock = DockStyle.Top;
            LinkPanel.FlowDirection = FlowDirection.TopDown;
            LinkPanel.WrapContents = false;
            LinkPanel.Name = "LinkPanel";

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            Controls.Add(LinkPanel);
            Controls.Add(StatusLabel);
            Name = "ScanStatus";
            Size = new Size(400, 80);
            ResumeLayout(false);
            PerformLayout();

            new ScanStatusViewModel(this);
        }
    }
}
