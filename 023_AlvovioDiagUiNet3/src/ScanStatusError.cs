using System.Windows.Media;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;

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
        /// Opens the menu button named after the tab type and passes the status type as the
        /// subcommand.
        /// </summary>
        public void DisplayScanReport() { (AppUi.Current as AppUi3).MenuButtons.OnButtonClick(_TabType.ToString()).OnSubCommand(this, new MenuButtonArgs(_StatusType.ToString())); }
    }
}
