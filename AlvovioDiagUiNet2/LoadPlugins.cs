using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Shown while the session starts: a status line and a progress bar.
    /// </summary>
    public class LoadPlugins : SdUserControl
    {
        internal Label StatusLabel;
        internal ProgressBar ProgressBar;

        public LoadPlugins()
        {
            StatusLabel = new Label();
            ProgressBar = new ProgressBar();
            SuspendLayout();

            StatusLabel.AutoSize = true;
            StatusLabel.Location = new Point(40, 40);
            StatusLabel.Name = "StatusLabel";
            StatusLabel.Text = "Initializing";

            ProgressBar.Location = new Point(40, 70);
            ProgressBar.Name = "ProgressBar";
            ProgressBar.Size = new Size(400, 23);
            ProgressBar.Style = ProgressBarStyle.Continuous;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(StatusLabel);
            Controls.Add(ProgressBar);
            Name = "LoadPlugins";
            Size = new Size(480, 140);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
