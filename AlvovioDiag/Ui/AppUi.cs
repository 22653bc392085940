using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// The UI singleton both front ends derive from: the product lists shown, the product UI
    /// extensions, the reboot state kept across a reboot, the view hooked to the Export menu
    /// and the events the views use to talk to each other.
    /// </summary>
    public abstract class AppUi
    {
        #region Enums

        /// <summary>
        /// Menu buttons; a button is registered and found by the text of its value. The names
        /// of one button in the two front ends share a value.
        /// </summary>
        public enum Button
        {
            Home,
            Reports,
            ValidationReports,
            Save,
            SaveApp,
            Information,
            LoadSavePoints,
            SpeButton,
            Export,
            Feedback,
            Repair,
            Smr1OfflineTab,
            PowerEraserLandingPage,
            Run,
            ProductScan,
            Start,
            Back,
            Result,
            eMain,
            eToolUi,
            eResultsUi,
            HOME = Home,
            REPORT_RESULTS = Reports,
            REPROT_ERRORS = ValidationReports,
            SAVE = Save,
            INFORMATION = Information,
            LPA_RESULTS = LoadSavePoints,
            SPE_RESULTS = SpeButton,
            Button9 = Reports,
            Button7 = ValidationReports,
            LoadPoint = LoadSavePoints,
            SMRControl = SpeButton,
            Continue = SaveApp,
            AlvovioTechnicalSupport = ValidationReports,
            AwaitingAssistance = Reports,
        }

        /// <summary>
        /// Why the tool was started again after a reboot. The wizard resumes where it rebooted
        /// (to turn on debugging); the Power Eraser runs its scan again (after a boot-time
        /// rootkit scan or a removal).
        /// </summary>
        public enum RebootType
        {
            None,
            ReRun,
            ResumeScan,
            DEBUG = ReRun,
            RebootProblem = ReRun,
            SPE = ResumeScan,
            SpeRootKit = ResumeScan,
            Silent = ResumeScan,
            Manual = ResumeScan,
            eOptional = ResumeScan,
        }

        /// <summary>
        /// Menu buttons a view registers by order: the value is also the button it stands for.
        /// </summary>
        public enum ZOrder
        {
            SPE = (int)Button.SpeButton,
        }

        /// <summary>
        /// The point of the UI that asks product extensions for their UI (OnDisplayUiExt): the
        /// products being loaded by the wizard, or the scan options about to be shown. The names
        /// the products test share those values.
        /// </summary>
        public enum DotNet
        {
            ProductsOnThread,
            ScanAddBeforeScanOptions,
            Load_1_1,
            Four = ProductsOnThread,
            Dot_NET_1 = ScanAddBeforeScanOptions,
            Load_2_0 = ScanAddBeforeScanOptions,
        }

        public enum UiType
        {
            Master,
            Wizard,
        }

        #endregion

        #region Delegates and events

        public delegate void DisplayUiExtEventHandler(DotNet dotNet, UiProductScans uiProductScans);

        public delegate void ProductSelectionChangedEventHandler();

        /// <summary>
        /// Raised so product plugins can load their UI extensions for the checked scans.
        /// </summary>
        public event DisplayUiExtEventHandler DisplayUiExt;

        public event ProductSelectionChangedEventHandler ProductSelectionChanged;

        /// <summary>
        /// Asks the products view to show another list of products.
        /// </summary>
        public event EventHandler<FilterProductEventArgs> FilterProductList;

        /// <summary>
        /// The main window or the wizard is closing.
        /// </summary>
        public event EventHandler Closing;

        #endregion

        /// <summary>
        /// Name of the session variable that keeps the reboot state for the relaunched tool.
        /// </summary>
        const string RebootStateVar = "AppUi.RebootState";

        RebootType? _RebootState;

        protected AppUi()
        {
            ProductList = new List<Product>();
            ScanUiExtList = new List<ScanUiExt>();
            Displayed = UiType.Master;
        }

        #region Properties

        /// <summary>
        /// The UI singleton; each front end's singleton sets itself here when it is built.
        /// </summary>
        public static AppUi Current { get; protected set; }

        /// <summary>
        /// All products of the session database, sorted by display name.
        /// </summary>
        public List<Product> ProductList { get; private set; }

        public List<Product> InstalledProductList
        {
            get { return ProductList.FindAll(p => p.Status == SdProdTbl.ProductStatus.Installed); }
        }

        /// <summary>
        /// Short names of the products the user checked.
        /// </summary>
        public List<string> SelectedProductsShortName
        {
            get { return ProductList.FindAll(p => p.IsChecked).ConvertAll(p => p.ShortName); }
        }

        /// <summary>
        /// Product UI extensions that add their options to the coming scan.
        /// </summary>
        public List<ScanUiExt> ScanUiExtList { get; private set; }

        /// <summary>
        /// The user settings of the front end, when it keeps any.
        /// </summary>
        public ApplicationSettingsBase Settings { get; set; }

        public UiType Displayed { get; set; }

        /// <summary>
        /// Why the tool runs again after a reboot (None on a normal start). The state is kept in
        /// the session database, which the relaunched tool reopens.
        /// </summary>
        public RebootType RebootState
        {
            get
            {
                if (_RebootState == null)
                {
                    _RebootState = ReadRebootState();
                }
                return _RebootState.Value;
            }
        }

        /// <summary>
        /// The view hooked to the Export menu, if any.
        /// </summary>
        public IExportableView ExportableView { get; protected set; }

        #endregion

        #region Products

        /// <summary>
        /// Loads the products from the session database, with display names in the current
        /// language.
        /// </summary>
        protected void FillProductList()
        {
            List<Product> list = new List<Product>();

            if (App.Current.Sdb != null && !string.IsNullOrEmpty(App.Current.Sdb.FileNameInTemp))
            {
                using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
                {
                    list.AddRange(TableRow<Product, SdProdTbl>.LookupList(db));
                }
                using (DbLang dbLang = App.Current.Sdb.OpenDbLang(new ObjectName()))
                {
                    foreach (Product product in list)
                    {
                        product.SetTranslation(dbLang);
                    }
                }
                list.Sort();
            }

            ProductList = list;
        }

        /// <summary>
        /// Marks the scans of the checked categories to run, for every checked product.
        /// </summary>
        public void EnableProductScans(IEnumerable<UiProductScan> uiProductScanList)
        {
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                foreach (UiProductScan uiProductScan in uiProductScanList)
                {
                    if (!uiProductScan.IsEnabledAndSelected)
                    {
                        continue;
                    }

                    foreach (Product product in ProductList)
                    {
                        if (product.IsChecked)
                        {
                            SdProdScan.EnableProductScans(db, product.ShortName, uiProductScan.Category);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when some checked product has a scan of the category.
        /// </summary>
        public bool IsScanEnabled(SdProdScanTbl.CategoryType category)
        {
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                foreach (Product product in ProductList)
                {
                    if (!product.IsChecked)
                    {
                        continue;
                    }

                    SqlWhere where = new SqlWhere();
                    where.And(SdProdScanTbl.ProdRowIdFK, SqlWhere.Operator.Equal, product.RowId);
                    foreach (ProductScan scan in TableRow<ProductScan, SdProdScanTbl>.LookupList(db, where))
                    {
                        if (scan.Category == category)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void OnFilterProductList(object sender, FilterProductEventArgs e)
        {
            if (FilterProductList != null)
            {
                FilterProductList(sender, e);
            }
        }

        public void OnProductSelectionChanged()
        {
            if (ProductSelectionChanged != null)
            {
                ProductSelectionChanged();
            }
        }

        #endregion

        #region Product UI extensions

        /// <summary>
        /// Lets product plugins add their UI extensions (to ScanUiExtList) for the checked scans.
        /// </summary>
        public void OnDisplayUiExt(DotNet dotNet, UiProductScans uiProductScans)
        {
            if (DisplayUiExt != null)
            {
                DisplayUiExt(dotNet, uiProductScans);
            }
        }

        /// <summary>
        /// The user accepted the scan options: every extension keeps what is shown.
        /// </summary>
        public void SaveScanUiExtSettings()
        {
            foreach (ScanUiExt scanUiExt in ScanUiExtList)
            {
                scanUiExt.UiSettingsSave();
            }
        }

        /// <summary>
        /// The user dropped the scan options: every extension shows its kept settings again.
        /// </summary>
        public void CancelScanUiExtSettings()
        {
            foreach (ScanUiExt scanUiExt in ScanUiExtList)
            {
                scanUiExt.UiSettingsRestore();
            }
        }

        #endregion

        #region Reboot

        /// <summary>
        /// Records why the computer reboots and asks for the reboot when the tool ends. With
        /// relaunch the tool is started again after the reboot on the same session database,
        /// where it finds the reboot state.
        /// </summary>
        public void EnableReboot(RebootType rebootType, bool relaunch)
        {
            WriteRebootState(rebootType);

            SdRebooter.NeedsReboot = true;
            if (relaunch)
            {
                SdRebooter.DoReboot(Assembly.GetEntryAssembly().Location, App.Current.Sdb.FileNameInTemp);
            }
            else
            {
                SdRebooter.DoReboot();
            }
        }

        /// <summary>
        /// The work the reboot was for has resumed; a later start is a normal one.
        /// </summary>
        public void ClearReboot()
        {
            WriteRebootState(RebootType.None);
        }

        RebootType ReadRebootState()
        {
            if (App.Current == null || App.Current.Sdb == null || string.IsNullOrEmpty(App.Current.Sdb.FileNameInTemp))
            {
                return RebootType.None;
            }

            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                return (RebootType)DbVar.Get<int>(db, RebootStateVar, (int)RebootType.None);
            }
        }

        void WriteRebootState(RebootType rebootType)
        {
            _RebootState = rebootType;
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                DbVar.Set<int>(db, RebootStateVar, (int)rebootType, new ObjectName(this));
            }
        }

        #endregion

        #region Export menu

        /// <summary>
        /// Hooks the view to the Export menu; front ends with an Export menu override these.
        /// The base keeps the view only.
        /// </summary>
        public virtual bool HookExportMenu(IExportableView view)
        {
            if (view == null)
            {
                return false;
            }
            ExportableView = view;
            return true;
        }

        public virtual bool UnhookExportMenu(IExportableView view)
        {
            if (view != null && object.ReferenceEquals(view, ExportableView))
            {
                ExportableView = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Brings the Export menu in line with the view; only the hooked view counts.
        /// </summary>
        public virtual bool UpdateExportMenu(IExportableView view)
        {
            return object.ReferenceEquals(view, ExportableView);
        }

        #endregion

        #region Save

        /// <summary>
        /// Saves the session database as a report, with the customer's details stored in it
        /// first. The callback gets the progress and returns false to stop.
        /// </summary>
        public void Save(string sourceFile, string destFile, CustomerInfo customerInfo, St7z.ProgressCallbackFn callback)
        {
            if (customerInfo != null)
            {
                using (Db db = App.Current.Sdb.OpenDb(new ObjectName(this)))
                {
                    customerInfo.Write(db);
                }
            }

            DbFile.Save(sourceFile, destFile, callback);
        }

        #endregion

        #region Navigation and shutdown

        /// <summary>
        /// Jumps to the page of a menu button, passing it the sub-command when given.
        /// </summary>
        public abstract void Navigate(string button_name, string subcommand = null);

        public void OnClosing(object sender, EventArgs e)
        {
            if (Closing != null)
            {
                Closing(sender, e);
            }
        }

        /// <summary>
        /// Ends the application the way the front end stops.
        /// </summary>
        public void Shutdown()
        {
            ShutdownApplication();
        }

        protected abstract void ShutdownApplication();

        #endregion
    }
}
