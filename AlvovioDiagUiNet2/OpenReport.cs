using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Shown while a saved report opens: the report and the database taken out of it.
    /// </summary>
    public class OpenReport : SdForm
    {
        internal Label SourceLabel;
        internal TextBox SourceFileLabel;
        internal Label DestLabel;
        internal TextBox DestFileLabel;
        internal ProgressBar ProgressBar;

        public OpenReport()
        {
            SourceLabel = new Label();
            SourceFileLabel = new TextBox();
            DestLabel = new Label();
            DestFileLabel = new TextBox();
            ProgressBar = new ProgressBar();
            SuspendLayout();

            SourceLabel.AutoSize = true;
            SourceLabel.Location = new Point(12, 12);
            SourceLabel.Text = "Opening report:";

            SourceFileLabel.Location = new Point(12, 30);
            SourceFileLabel.ReadOnly = true;
            SourceFileLabel.Size = new Size(420, 20);

            DestLabel.AutoSize = true;
            DestLabel.Location = new Point(12, 58);
            DestLabel.Text = "Database:";

            DestFileLabel.Location = new Point(12, 76);
            DestFileLabel.ReadOnly = true;
            DestFileLabel.Size = new Size(420, 20);

            ProgressBar.Location = new Point(12, 108);
            ProgressBar.Size = new Size(420, 18);
            ProgressBar.Style = ProgressBarStyle.Marquee;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(444, 140);
            Controls.Add(SourceLabel);
            Controls.Add(SourceFileLabel);
            Controls.Add(DestLabel);
            Controls.Add(DestFileLabel);
            Controls.Add(ProgressBar);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "OpenReport";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Open Report";
            ResumeLayout(false);
            PerformLayout();

            DataContextChanged += new DataContextChangedEventHandler(OpenReport_DataContextChanged);
        }

        void OpenReport_DataContextChanged(object sender)
        {
            OpenReportViewModel openReportViewModel = DataContext as OpenReportViewModel;
            if (openReportViewModel != null)
            {
                openReportViewModel.SourceFileLabel = SourceFileLabel;
                openReportViewModel.DestFileLabel = DestFileLabel;
            }
        }
    }
}
