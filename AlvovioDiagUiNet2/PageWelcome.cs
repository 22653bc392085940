using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The wizard's welcome page: a greeting, and the progress of the start-up while it runs.
    /// </summary>
    public class PageWelcome : SdUserControl
    {
        internal Label WelcomeLabel;
        internal TableLayoutPanel PluginPanel;
        internal Label PluginLabel;
        internal ProgressBar ProgressBar;

        public PageWelcome()
        {
            WelcomeLabel = new Label();
            PluginPanel = new TableLayoutPanel();
            PluginLabel = new Label();
            ProgressBar = new ProgressBar();
            PluginPanel.SuspendLayout();
            SuspendLayout();

            WelcomeLabel.Dock = DockStyle.Top;
            WelcomeLabel.Padding = new Padding(8);
            WelcomeLabel.Size = new Size(540, 80);
            WelcomeLabel.Text = "This wizard collects data about the products installed on this computer, so that " +
                "Alvovio support can help you with them.";

            PluginLabel.AutoSize = true;
            PluginLabel.Text = "Preparing the data collection...";

            ProgressBar.Size = new Size(360, 18);
            ProgressBar.Style = ProgressBarStyle.Marquee;

            PluginPanel.AutoSize = true;
            PluginPanel.ColumnCount = 1;
            PluginPanel.Controls.Add(PluginLabel, 0, 0);
            PluginPanel.Controls.Add(ProgressBar, 0, 1);
            PluginPanel.Dock = DockStyle.Top;
            PluginPanel.Padding = new Padding(8);
            PluginPanel.RowCount = 2;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(PluginPanel);
            Controls.Add(WelcomeLabel);
            Name = "PageWelcome";
            Size = new Size(540, 380);
            PluginPanel.ResumeLayout(false);
            PluginPanel.PerformLayout();
            ResumeLayout(false);

            DataContextChanged += new DataContextChangedEventHandler(PageWelcome_DataContextChanged);
        }

        void PageWelcome_DataContextChanged(object sender)
        {
            WizPageWelcomeViewModel wizPageWelcomeViewModel = DataContext as WizPageWelcomeViewModel;
            if (wizPageWelcomeViewModel != null)
            {
                wizPageWelcomeViewModel.PluginPanel = PluginPanel;
                wizPageWelcomeViewModel.ProgressBar = ProgressBar;
            }
        }
    }
}
