/*
 * Summary for one scan type: a translatable scan name, plus one coloured line per report status
 * that has results. Each line reads the status count followed by the status text.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    public class ScanStatusModel
    {
        public ObservableCollection<ScanStatusError> ErrorList { get; set; }

        public TabReportViewModel.TabType ScanType { get; set; }

        public LtString ScanName { get; set; }

        public ScanStatusModel()
        {
            ErrorList = new ObservableCollection<ScanStatusError>();
        }

        /// <summary>
        /// ScanType must be set before the status lines are added, since each line counts rows for
        /// it. Lines are added in the order Risk, Warning, Information, Safe.
        /// </summary>
        public ScanStatusModel(TabReportViewModel.TabType scanType) : this()
        {
            ScanType = scanType;
            ScanName = new LtString((scanType == TabReportViewModel.TabType.BestPractice) ? "BestPracticeScan_LT" : "HealthScan_LT");
            AddScanStatusError(SdRptTbl.StatusType.Risk);
            AddScanStatusError(SdRptTbl.StatusType.Warning);
            AddScanStatusError(SdRptTbl.StatusType.Information);
            AddScanStatusError(SdRptTbl.StatusType.Safe);
        }

        private void AddScanStatusError(SdRptTbl.StatusType status)
        {
            // Black stays only for a status outside the four cases below.
            SolidColorBrush brush = Brushes.Black;
            switch (status)
            {
                case SdRptTbl.StatusType.Risk:
                    brush = Brushes.Red;
                    break;
                case SdRptTbl.StatusType.Warning:
                    brush = Brushes.Goldenrod;
                    break;
                case SdRptTbl.StatusType.Information:
                    brush = Brushes.DarkGoldenrod;
                    break;
                case SdRptTbl.StatusType.Safe:
                    brush = Brushes.Green;
                    break;
            }

            // A status with no rows gets no line. Example: a count of 3 gives "3", two spaces,
            // then the status string.
            int count = TabReportModel.GetCount(new ObjectName(), ScanType, status);
            if (count > 0)
            {
                ErrorList.Add(new ScanStatusError(count.ToString() + "  " + TabReportModel.GetStatusStr(ScanType, status), brush, ScanType, status));
            }
        }

    }
}
