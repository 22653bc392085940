/*
 * Wizard pages that each host a WinForms user control. The generic base creates the control, sets
 * itself as the control's data context where the control supports one, and ties the control's
 * focus events to the base page's loaded and unloaded handlers. The product page uses its Created
 * event to build grid columns and bind one row per installed product. Its Next check turns the
 * ticked rows into enabled product scans in the database, then runs the home scan. The save page
 * shows the save file name when created, saves to the folder in its text box, and lets a browse
 * dialog fill that box.
 */
namespace Alvovio.Diag.Ui.Net2
{
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using Alvovio.Diag.Tables;
using CategoryType = Alvovio.Diag.Tables.SdProdScanTbl.CategoryType;

    public class WizPageViewModel<T> : Alvovio.Diag.Ui.WizPageViewModel where T : UserControl
    {
        T _UserControl;

        public override object Control { get { return _UserControl; } }

        public override string DisplayName { get { return String.Empty; } }

        public override string Title { get { return String.Empty; } }

        public WizPageViewModel()
        {
            // Activator.CreateInstance needs T to have a public parameterless constructor.
            _UserControl = Activator.CreateInstance(typeof(T)) as T;

            // Only controls implementing IDataContext get this view model as their data context;
            // any other control is left without one.
            if (typeof(IDataContext).IsAssignableFrom(_UserControl.GetType()))
            {
                (_UserControl as IDataContext).DataContext = this;
            }

            // Enter and Leave fire as focus moves into and out of the control, so the base
            // handlers follow focus rather than form loading.
            _UserControl.Enter += new EventHandler(base.ControlLoaded);
            _UserControl.Leave += new EventHandler(base.ControlUnloaded);
        }

    }

    public class PageProductViewModel : WizPageViewModel<PageProduct>
    {
        public override string DisplayName { get { return @"Select Product"; } }
        public override string Title { get { return @"Select the Product to Scan"; } }

        // Controls
        public DataGridView DataGridView { get; set; }

        // Fields
        private SortableBindingList<ProductModel> ProductModelList
        {
            get;
            set;
        }

        internal PageProductViewModel()
        {
            // The handler uses DataGridView, so that property must be assigned before Created
            // fires.
            Created += PageProductViewModel_Created;
        }

        void PageProductViewModel_Created(object sender, object eventArgs)
        {
            // Columns come first because CreateGridColumns turns off AutoGenerateColumns; binding
            // first would make the grid generate its own columns from the ProductModel properties.
            CreateGridColumns();
            FillGrid();
        }

        /// <summary>
        /// Next scans the ticked products for support as the main window's Start does; with none
        /// ticked, or the scan options canceled, the page stays.
        /// </summary>
        public override bool IsNextPageOk
        {
            get
            {
                // A Scan box still being edited holds its value until the edit ends.
                DataGridView.EndEdit();
                List<string> productNames = new List<string>();
                UiProductScans uiProductScan = new UiProductScans();
                foreach (ProductModel productModel in ProductModelList)
                {
                    // Each ticked row adds its ShortName and one ForSupport entry, so with two of
                    // three rows ticked, productNames holds two names and AddToChecked has run
                    // twice.
                    if (productModel.IsScan)
                    {
                        productNames.Add(productModel.ShortName);
                        uiProductScan.AddToChecked(CategoryType.ForSupport);
                    }
                }
                // With nothing ticked, this returns before any database work, so the page stays.
                if (productNames.Count == 0)
                {
                    return false;
                }

                // The database is opened and disposed before Scan runs, so both category updates
                // are written first.
                using (var db = Alvovio.Diag.Framework.App.Current.Sdb.OpenDb())
                {
                    SdProdScan.EnableProductScans(db, CategoryType.DeviceAndSafetyNet, productNames, null);
                    SdProdScan.EnableProductScans(db, CategoryType.ForSupport, productNames, null);
                }
                // The result of Home.Scan decides whether the wizard moves on.
                return Home.Scan(uiProductScan);
            }
        }

        private void CreateGridColumns()
        {
            DataGridView.AutoGenerateColumns = false;

            var ScanColumn = new DataGridViewCheckBoxColumn();
            ScanColumn.DataPropertyName = "IsScan";
            ScanColumn.HeaderText = "Scan";
            ScanColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            ScanColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            DataGridView.Columns.Add(ScanColumn);

            var DebugLevelColumn = new DataGridViewComboBoxColumn();
            DebugLevelColumn.DataPropertyName = "Debug";
            DebugLevelColumn.HeaderText = "Debug";
            // Values are matched by Name, so a bound Debug must equal one of those names.
            DebugLevelColumn.DataSource = SimpleDebug.Create();
            DebugLevelColumn.DisplayMember = "Name";
            DebugLevelColumn.ValueMember = "Name";
            DebugLevelColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            DebugLevelColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            // Hidden columns stay bound to their properties, so showing them later needs no
            // rebinding.
            DebugLevelColumn.Visible = false;

            DataGridView.Columns.Add(DebugLevelColumn);

            var SettingsLinkColumn = new DataGridViewLinkColumn();
            SettingsLinkColumn.DataPropertyName = "Settings";
            SettingsLinkColumn.Name = "Settings";
            SettingsLinkColumn.HeaderText = "Settings";
            SettingsLinkColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            SettingsLinkColumn.Visible = false;
            DataGridView.Columns.Add(SettingsLinkColumn);

            var NameColumn = new DataGridViewTextBoxColumn();
            NameColumn.DataPropertyName = "ProductName";
            NameColumn.HeaderText = "Product";
            NameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            NameColumn.ReadOnly = true;
            NameColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            DataGridView.Columns.Add(NameColumn);
        }

        private void FillGrid()
        {
            // One row for each installed product, every one of them checked to scan.
            ProductModelList = new SortableBindingList<ProductModel>();
            foreach (Product product in AppUi.Current.InstalledProductList)
            {
                ProductModel productModel = new ProductModel(product.DisplayName);
                productModel.IsScan = true;
                productModel.ShortName = product.ShortName;
                ProductModelList.Add(productModel);
            }
            // Assigning DataSource after the columns exist binds each one by DataPropertyName;
            // ShortName has no column and is only read back in IsNextPageOk.
            DataGridView.DataSource = ProductModelList;
        }
    }

    public class ProductModel
    {
        public bool IsScan { get; set; }
        public string Debug { get; set; }
        public string ProductName { get; set; }
        public string Settings { get; set; }
        // The product the row shows, by the name its scans are enabled under.
        internal string ShortName { get; set; }

        public ProductModel(string productName)
        {
            IsScan = false;
            Debug = "Disabled";
            ProductName = productName;
        }
    }

    public class SaveViewModel : WizPageViewModel<Save>, ISaveViewModel
    {
        public override string DisplayName { get { return @"Save"; } }
        public override string Title { get { return @"Save the Report"; } }

        /// <summary>
        /// The save page offers no way back.
        /// </summary>
        public override bool IsBackEnabled { get { return false; } }

        // Control
        public Label SaveFileName { get; set; }
        public TextBox DestFolder { get; set; }

        internal SaveViewModel()
        {
            Created += SaveViewModel_Created;
        }

        void SaveViewModel_Created(object sender, object eventArgs)
        {
            // SaveFileName must be assigned before Created fires, since the label is written here.
            SaveFileName.Text = Alvovio.Diag.Framework.App.Current.GetSaveFilename();
        }

        public void Save()
        {
            // The TextBox itself is passed rather than its Text.
            MainAppSaveViewModel.Save(DestFolder);
        }


        public void ButtonBrowseClicked()
        {
            string folder = SdFolderBrowserDialog.ShowDialog();
            // A null or empty result from the dialog leaves the previous folder in DestFolder.
            if (!String.IsNullOrEmpty(folder))
            {
                DestFolder.Text = folder;
            }
        }
    }
}
