/*
 * Backs a scan status panel. Update rebuilds ScanList with up to two ScanStatusModel entries,
 * Report first and then BestPractice. It then sets the guidance message and translates the names
 * and status lines. A window passed to Update is closed before a scan report opens from one of the
 * status lines.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    public class ScanStatusViewModel :ViewModel
    {
        // Properties
        public string ScanStatus { get; set; }
        /// <summary>
        /// Zero for a null or empty message, otherwise its length.
        /// </summary>
        public int ScanStatusLength { get { return String.IsNullOrEmpty(ScanStatus) ? 0 : ScanStatus.Length; } }
        public ObservableCollection<ScanStatusModel> ScanList { get; set; }

        Window _Window;

        public ScanStatusViewModel() 
        {
            ScanList = new ObservableCollection<ScanStatusModel>();
        }

        /// <summary>
        /// The list is rebuilt first because the message depends on its count and the translation
        /// walks the new models.
        /// </summary>
        public void Update(Window window=null)
        {
            _Window = window;

            ScanList.Clear();
            AddScan(TabReportViewModel.TabType.Report);
            AddScan(TabReportViewModel.TabType.BestPractice);
            OnPropertyChanged("ScanList");

            SetScanStatus();
            SetTranslation();
        }

        private void SetScanStatus()
        {
            ScanStatus = string.Empty;
            // An empty list means neither scan type has any report rows.
            if (ScanList.Count == 0)
            {
                ScanStatus = "Check one or more products and scans options." + Environment.NewLine
                                + "Then click the Scan button.";
            }
            else
            {
                ScanStatus = "Click a link to view the scan results." + Environment.NewLine;
            }
            OnPropertyChanged("ScanStatus");
            OnPropertyChanged("ScanStatusLength");
        }

        /// <summary>
        /// Closes the remembered window, if Update was given one, then lets the chosen status line
        /// open its report.
        /// </summary>
        public void DisplayScanReport(ScanStatusError scanStatusError)
        {
            if (_Window != null)
            {
                _Window.Close();
            }
            scanStatusError.DisplayScanReport();
        }

        /// <summary>
        /// Adds a model only when SdRptTbl has matching rows: CategoryI equal to 7 for
        /// BestPractice, any other value for Report. The database handle is disposed once the check
        /// ends.
        /// </summary>
        private void AddScan(TabReportViewModel.TabType scanType)
        {
            using (Db sdb = App.Current.Sdb.OpenDb())
            {
                Sql<SdRptTbl> sql = new Sql<SdRptTbl>(sdb);
                sql.Where.And(SdRptTbl.CategoryI,
                              (scanType == TabReportViewModel.TabType.BestPractice) ? SqlWhere.Operator.Equal : SqlWhere.Operator.NotEqual,
                              7);

                if (sql.IsRowsReturned())
                {
                    ScanStatusModel scanStatusModel = new ScanStatusModel(scanType);
                    ScanList.Add(scanStatusModel);
                }
            }
        }

        /// <summary>
        /// Translates every scan name and status line into the current language through one
        /// language database handle.
        /// </summary>
        public void SetTranslation()
        {
            string iso = App.Current.Iso;
            using (DbLang dbLang = App.Current.OpenDbLang())
            {
                foreach(ScanStatusModel scanStatusModel in ScanList)
                {
                    scanStatusModel.ScanName.SetTranslation(iso, dbLang);
                    foreach (ScanStatusError scanStatusError in scanStatusModel.ErrorList)
                    {
                        scanStatusError.Text.SetTranslation(iso, dbLang);
                    }
                }
                OnPropertyChanged("ScanName");
            }
        }
    }
}
