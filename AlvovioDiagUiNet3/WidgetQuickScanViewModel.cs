/*
 * Drives the quick scan widget: it exposes the scan choices, keeps the scan button's enabled state
 * current, runs the scan dialogs, then summarises the results. On Created it builds the
 * WidgetQuickScanModel. On Loaded it subscribes to the application's product selection event, and
 * on Unloaded it unsubscribes. Clicking scan enables the chosen scans, may show an options dialog,
 * shows the scanning dialog, then fills ScanStatus and ScanStatusList from the scan and report
 * tables. Each status line records the tab where its reports are shown.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

// Tables.
using Alvovio.Diag.Tables;

// Framework.
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    internal class WidgetQuickScanViewModel : UserControlViewModel<WidgetQuickScan>
    {
        /// <summary>
        /// Null until Created fires; ProductQuickScanList returns null in that window, and the
        /// other members assume the model exists.
        /// </summary>
        private WidgetQuickScanModel _WidgetQuickScanModel;
        private bool _IsScanButtonEnabled;

        public ObservableCollection<UiProductScan> ProductQuickScanList
        {
            get
            {
                if (_WidgetQuickScanModel == null)
                {
                    return null;
                }

                return _WidgetQuickScanModel.ProductQuickScanList;
            }
        }

        public string ScanStatus { get; set; }
        public ObservableCollection<ScanStatusError> ScanStatusList { get; set; }

        /// <summary>
        /// Every assignment raises the notification, even when the value is unchanged.
        /// </summary>
        public bool IsScanButtonEnabled
        {
            get { return _IsScanButtonEnabled; }
            set 
            { 
                _IsScanButtonEnabled = value;
                OnPropertyChanged("IsScanButtonEnabled");
            }
        }
        
        //------------
        // Construct.
        internal WidgetQuickScanViewModel(WidgetQuickScan widgetQuickScan) : base(widgetQuickScan)
        {
            // The button starts disabled until the first selection check on Loaded.
            IsScanButtonEnabled = false;

            Created += WidgetQuickScanViewModel_Created;
            Loaded += WidgetQuickScanViewModel_Loaded;
            Unloaded += WidgetQuickScanViewModel_Unloaded;
        }
        
        /// <summary>
        /// ScanStatusList is created here, so SetScanStatusList, which clears it, needs Created to
        /// have run.
        /// </summary>
        private void WidgetQuickScanViewModel_Created(object sender, object eventArgs)
        {
            ScanStatusList = new ObservableCollection<ScanStatusError>();

            _WidgetQuickScanModel = new WidgetQuickScanModel();
            _WidgetQuickScanModel.CreateQuickScanList();
            OnPropertyChanged("ProductQuickScanList");
        }

        /// <summary>
        /// AppUi.Current must be an AppUi3, or the cast gives null and the subscription throws.
        /// </summary>
        private void WidgetQuickScanViewModel_Loaded(object sender, object eventArgs)
        {
            (AppUi.Current as AppUi3).ProductSelectionChanged += new AppUi.ProductSelectionChangedEventHandler(ProductsViewUi_ProductSelectionChanged);

            // Call once now since events are not being received.
            ProductsViewUi_ProductSelectionChanged();
        }

        /// <summary>
        /// Every choice's enabled flag is refreshed first, because the button state is computed
        /// from those refreshed flags.
        /// </summary>
        private void ProductsViewUi_ProductSelectionChanged()
        {
            _WidgetQuickScanModel.SetScanIsEnabledFromProducts();
            IsScanButtonEnabled = _WidgetQuickScanModel.AreAnyScansEnabledAndChecked();
        }
    
        /// <summary>
        /// Unsubscribing with the same method removes the handler added on Loaded, so an unloaded
        /// widget stops reacting.
        /// </summary>
        private void WidgetQuickScanViewModel_Unloaded(object sender, object eventArgs)
        {
            (AppUi.Current as AppUi3).ProductSelectionChanged -= ProductsViewUi_ProductSelectionChanged;
        }

        /// <summary>
        /// The button state is recomputed after the clicked choice updates any linked choices, so
        /// unchecking the last selected scan disables the button.
        /// </summary>
        public void ProductScanCheckBoxChange(UiProductScan scanClicked)
        {
            // Make sure if For Support is clicked on that other scans respond.
            scanClicked.OnClickedForSupport();

            IsScanButtonEnabled = _WidgetQuickScanModel.AreAnyScansEnabledAndChecked();
        }

        /// <summary>
        /// Order matters. Scans are enabled, then the extension list is emptied so OnDisplayUiExt
        /// starts fresh. The options dialog appears only if some extension registered, then the
        /// scanning dialog runs, and only afterwards is the status refreshed from the database.
        /// </summary>
        public void ScanButtonClicked()
        {
            // Normal Catalog scans.
            AppUi.Current.EnableProductScans(ProductQuickScanList);
            AppUi.Current.ScanUiExtList.Clear();

            //-----------------------------------------------
            // Retrieve settings for scans that are checked.
            UiProductScans uiProductScans = GetUiProductScan();
            AppUi.Current.OnDisplayUiExt(AppUi.DotNet.ScanAddBeforeScanOptions, uiProductScans);

            if (AppUi.Current.ScanUiExtList.Count > 0)
            {
                new ScanOptionsViewModel(uiProductScans).ShowDialog();
            }

            new ScanningViewModel().ShowDialog();
            SetScanStatus();
        }

        /// <summary>
        /// Collects, in list order, the categories of choices that are both enabled and selected.
        /// </summary>
        private UiProductScans GetUiProductScan()
        {
            UiProductScans uiProductScans = new UiProductScans();

            foreach (UiProductScan uiProductScan in ProductQuickScanList)
            {
                if (uiProductScan.IsEnabledAndSelected)
                {
                    uiProductScans.AddToChecked(uiProductScan.Category);
                }
            }

            return uiProductScans;
        }

        public void DetailScanButtonClicked()
        {
            // The scans run for the products checked in the products pane: it opens for the choice.
            SymHelpUi3.Current.ProductsViewUi.Open();
        }

        #region UpdateStatus
        private void SetScanStatus()
        {
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                SetProductScansRun(db);
                SetScanStatusList(db);
            }
        }

        /// <summary>
        /// A count of 1 gives "SetProductScansRun 1 product has been scanned."; a count of 0 gives
        /// the no-scans text.
        /// </summary>
        private void SetProductScansRun(Db db)
        {
            int scanCount = CountScansRan(db);

            if (scanCount == 0)
            {
                // Scans have not been run.
                ScanStatus = "SetProductScansRun No product scans have been run.";
            }
            else 
            {
                string ss = (scanCount == 1) ? " has" : "s have ";
                ScanStatus = string.Format("SetProductScansRun {0} product{1} been scanned.", scanCount, ss); 
            }

            OnPropertyChanged("ScanStatus");
            OnPropertyChanged("ScanStatusLength");
        }

        /// <summary>
        /// Counts distinct products that have a scan row whose statusi_lth is 2; any DbException
        /// leaves the result 0.
        /// </summary>
        private int CountScansRan(Db db)
        {
            int scanCount = 0;

            try
            {
                scanCount = Sql.ExecuteScalar<int>(db, "select count(distinct ShortNameFK) from stProductScan where statusi_lth = 2");
            }
            catch (DbException)
            {
            }

            return scanCount;
        }
        
        /// <summary>
        /// Lines are added in severity order: error, warning, unknown. The OK line appears only
        /// when none of those found a report.
        /// </summary>
        private void SetScanStatusList(Db db) 
        {
            ScanStatusList.Clear();
            SetScanStatusList(db, SdRptTbl.StatusType.Error);
            SetScanStatusList(db, SdRptTbl.StatusType.Warning);
            SetScanStatusList(db, SdRptTbl.StatusType.Unknown);
          
            // If no scan problems present display OK status.
            if (ScanStatusList.Count == 0)
            {
                SetScanStatusList(db, SdRptTbl.StatusType.OK);
            }

            OnPropertyChanged("ScanStatusList");
        }

        /// <summary>
        /// Adds one status line only when the count is positive; a DbException leaves the count 0,
        /// so that status is omitted.
        /// </summary>
        private void SetScanStatusList(Db db, SdRptTbl.StatusType reportStatus)
        {
            int scanCount = 0;
            bool isOnReports = false;
            try
            {
                // The status is matched by its enum name text against FRptStatusGuid.
                scanCount = Sql.ExecuteScalar<int>(db, string.Format("select count(*) from StRpt where FRptStatusGuid = '{0}'", reportStatus.ToString()));
                // Those not of best practice are on the Reports page, the others on the
                // best-practice page.
                Sql<SdRptTbl> sql = new Sql<SdRptTbl>(db);
                // isOnReports is true if any non-Alert report has this status, which picks the
                // Report tab; otherwise the BestPractice tab is used.
                sql.Where.And<int>(SdRptTbl.CategoryI, SqlWhere.Operator.NotEqualT, (int)SdProdScanTbl.CategoryType.Alert);
                sql.Where.And<int>(SdRptTbl.StatusI, SqlWhere.Operator.EqualT, (int)reportStatus);
                isOnReports = sql.IsRowsReturned();
            }
            catch (DbException)
            {
            }

            if (scanCount > 0)
            {
                CreateScanStatus(reportStatus, scanCount, isOnReports ? TabReportViewModel.TabType.Report : TabReportViewModel.TabType.BestPractice);
            }
        }

        private void CreateScanStatus(SdRptTbl.StatusType reportStatus, int count, TabReportViewModel.TabType tabType)
        {
            string ss = "";
            SolidColorBrush color = Brushes.Black;

            // Any other status keeps an empty label and a black colour.
            switch (reportStatus)
            {
                case SdRptTbl.StatusType.Error:
                    ss = "error";
                    color = Brushes.Red;
                    break;

                case SdRptTbl.StatusType.Warning:
                    ss = "warning";
                    color = Brushes.Goldenrod;
                    break;

                case SdRptTbl.StatusType.Unknown:
                    ss = "status unknown";
                    color = Brushes.DarkGoldenrod;
                    break;

                case SdRptTbl.StatusType.OK:
                    ss = "OK";
                    color = Brushes.Green;
                    break;
            }

            // OK takes no plural, so only the other labels get the plural "s".
            if (reportStatus != SdRptTbl.StatusType.OK)
            {
                // Count 3 with Unknown gives "3 status unknowns"; count 1 with Warning leaves "1
                // warning".
                ss = (count == 1) ? ss : ss + "s";
            }

            // For example "2 errors"; clicking it opens the reports of that status.
            ScanStatusList.Add(new ScanStatusError(string.Format("{0} {1}", count, ss), color, tabType, reportStatus));
        }

        /// <summary>
        /// Delegates to the ScanStatusError that the clicked line carries.
        /// </summary>
        public void DisplayScanReport(ScanStatusError scanStatusError)
        {
            scanStatusError.DisplayScanReport();
        }

        private void UncheckAllSelectedProductUi()
        {
            foreach (UiProductScan uiProductScan in ProductQuickScanList)
            {
                uiProductScan.Clear();
            }
        }
       
        #endregion UpdateStatus
    }
}
