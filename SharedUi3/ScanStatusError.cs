using System.Windows.Media;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;

namespace Alvovio.Diag.Ui.Net3
{
    public class ScanStatusError
    {
        public LtString Text { get; set; }
        public SolidColorBrush Color { get; set; }
        /// <summary>
        /// Returns the object itself so XAML can bind a Tag to the whole item.
        /// </summary>
        public ScanStatusError ScanStatusErrorObject { get { return this; } }

        private TabReportViewModel.TabType _TabType;
        private SdRptTbl.StatusType _StatusType;

        public ScanStatusError(string text, SolidColorBrush color, TabReportViewModel.TabType tabType, SdRptTbl.StatusType statusType)
        {
            Text = new LtString(text);
            Color = color;
            _TabType = tabType;
            _StatusType = statusType;
        }
        /// <summary>
        /// Opens the menu button of the tab type's report page (Button7 for best practice, Button9
        /// for reports, as TabReportViewModel registers them) and passes the status type as the
        /// subcommand.
        /// </summary>
        public void DisplayScanReport() { (AppUi.Current as AppUi3).MenuButtons.OnButtonClick(((_TabType == TabReportViewModel.TabType.BestPractice) ? AppUi.Button.Button7 : AppUi.Button.Button9).ToString()).OnSubCommand(this, new MenuButtonArgs(_StatusType.ToString())); }
    }
}
