using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// A reports page: a tab per report status, filled by its view model.
    /// </summary>
    public class TabReport : SdUserControl
    {
        internal TabControl TabControl;

        public TabReport()
        {
            TabControl = new TabControl();
            SuspendLayout();

            TabControl.Dock = DockStyle.Fill;
            TabControl.Name = "TabControl";

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(TabControl);
            // The page fills the area of the main window that shows pages.
            Dock = DockStyle.Fill;
            Name = "TabReport";
            Size = new Size(600, 400);
            ResumeLayout(false);

            DataContextChanged += new DataContextChangedEventHandler(TabReport_DataContextChanged);
        }

        void TabReport_DataContextChanged(object sender)
        {
            TabReportViewModel tabReportViewModel = DataContext as TabReportViewModel;
            if (tabReportViewModel != null)
            {
                tabReportViewModel.TabControl = TabControl;
            }
        }
    }
}
