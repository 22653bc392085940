using System;
using System.Drawing;
using System.Windows.Forms;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The home page of a saved report: which report it is and the status of its scans.
    /// </summary>
    public class HomeReadOnly : SdUserControl
    {
        internal Label TitleLabel;
        internal Label FileLabel;
        internal ScanStatus ScanStatus;

        public HomeReadOnly()
        {
            TitleLabel = new Label();
            FileLabel = new Label();
            ScanStatus = new ScanStatus();
            SuspendLayout();

            TitleLabel.AutoSize = true;
            TitleLabel.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
            TitleLabel.Location = new Point(12, 12);
            TitleLabel.Name = "TitleLabel";
            TitleLabel.Text = "Saved report";

            FileLabel.AutoSize = true;
            FileLabel.Location = new Point(12, 40);
            FileLabel.Name = "FileLabel";

            ScanStatus.Location = new Point(12, 68);
            ScanStatus.Name = "ScanStatus";

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(TitleLabel);
            Controls.Add(FileLabel);
            Controls.Add(ScanStatus);
            Name = "HomeReadOnly";
            Size = new Size(600, 400);
            ResumeLayout(false);
            PerformLayout();

            DataContextChanged += new DataContextChangedEventHandler(HomeReadOnly_DataContextChanged);
            Load += new EventHandler(HomeReadOnly_Load);
        }

        void HomeReadOnly_DataContextChanged(object sender)
        {
            HomeReadOnlyViewModel homeReadOnlyViewModel = DataContext as HomeReadOnlyViewModel;
            if (homeReadOnlyViewModel != null)
            {
                homeReadOnlyViewModel.ScanStatus = ScanStatus;
            }
        }

        void HomeReadOnly_Load(object sender, EventArgs e)
        {
            if (App.Current.Sdb != null)
            {
                FileLabel.Text = App.Current.Sdb.FileNameOriginal;
            }
            (DataContext as HomeReadOnlyViewModel).Init();
        }
    }
}
