/*
 * Wizard page where the user picks which installed products to scan and a debug level for each, in
 * a Windows Forms grid bound to _InstalledProduct. Grid events update the WizProduct rows and the
 * matching ScanUiExt debug state, and keep Next enabled only while a row is checked. Reading
 * IsNextPageOk inserts or removes a debug page right after this one to match the chosen debug
 * levels. EnableScans, EnableDebug and DisableDebug walk the same list and apply choices through
 * each product's ScanUiExt.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui.Net3.Properties;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    // SelectProductViewModel
    class SelectProductViewModel : WizPageViewModel<SelectProduct>
    {
        override public string DisplayName { get { return "Select Product"; } }
        override public bool IsBackEnabled { get { return false; } }
        override public string Title { get { return "Select the Products to Scan"; } }
        override public SdScrollBarVisibility HorizontalScrollBar { get { return SdScrollBarVisibility.Hide; } }

        /// <summary>
        /// Each read has side effects. If any product's debug state is not Disable, a
        /// DebugViewModel is inserted at CurrentIndex+1, and _HaveAddedDebug stops a second insert.
        /// When all return to Disable, the page at CurrentIndex+1 is removed, which relies on the
        /// inserted page still sitting there. In the reboot-problem state the page is inserted
        /// without the flag. The result is always true.
        /// </summary>
        override public bool IsNextPageOk
        {
            get
            {
                if (AppUi.Current.RebootState == AppUi.RebootType.RebootProblem)
                {
                    Wiz.AddPage(new DebugViewModel(), Wiz.CurrentIndex + 1);
                    WizUi.DisplayWizPages();
                }
                else
                {
                    if (IsAnyDebug())
                    {
                        if (!_HaveAddedDebug)
                        {
                            _HaveAddedDebug = true;
                            Wiz.AddPage(new DebugViewModel(), Wiz.CurrentIndex + 1);
                            WizUi.DisplayWizPages();
                        }
                    }
                    else
                    {
                        if (_HaveAddedDebug)
                        {
                            _HaveAddedDebug = false;
                            Wiz.RemovePage(Wiz.CurrentIndex + 1);
                            WizUi.DisplayWizPages();
                        }
                    }
                }

                return true;
            }
        }

        override public bool IsNextEnabled { get { return _IsNextEnabled; } }
        bool _IsNextEnabled = true;

        internal SelectProductViewModel()
        {
            Loaded += new ViewModelEventHandler(SelectProductViewModel_Loaded);
        }

        public void EnableScans()
        {
            bool customEnable;

            // One database connection serves every product. Scans default to enabled for a checked
            // product unless its ScanUiExt exists and EnableScans returns false; then Application
            // and Configuration scans are both enabled.
            using (var sdb = App.Current.Sdb.OpenDb())
            {
                foreach (var p in _InstalledProduct)
                {
                    if (p.IsChecked)
                    {
                        customEnable = true;
                        ScanUiExt sp = FindScanUiExt(p.ShortName);
                        if (sp != null)
                            customEnable = sp.EnableScans(sdb);

                        if (customEnable)
                        {
                            // Application Scans must be set to enabled
                            SdProdScan.EnableProductScans(sdb, p.ShortName, SdProdScanTbl.CategoryType.Application);
                            SdProdScan.EnableProductScans(sdb, p.ShortName, SdProdScanTbl.CategoryType.Configuration);
                        }
                    }
                }
            }
        }

        public void DisableDebug(bool isDebugOnly)
        {
            // Covers every row, checked or not; rows without a ScanUiExt or debug extension are
            // skipped.
            foreach (var p in _InstalledProduct)
            {
                var sp = FindScanUiExt(p.ShortName);
                if (sp != null)
                {
                    if (sp.DebugUiExt != null)
                    {
                        if (!isDebugOnly)
                            sp.DebugUiExt.DisableDebug();
                        else
                            sp.DebugUiExt.DisableDebugOnly();
                    }
                }
            }
        }

        public bool EnableDebug()
        {
            // Reboot flags are ORed, so if A needs a reboot after enabling debug and B does not,
            // the result is true; products whose state is Disable are not touched.
            bool rebootNeeded = false;
            ScanUiExt sp;

            foreach (var p in _InstalledProduct)
            {
                sp = FindScanUiExt(p.ShortName);
                if (sp != null)
                {
                    if ((sp.DebugUiExt != null) && (sp.DebugUiExt.DebugState != SimpleDebug.StateType.Disable))
                    {
                        sp.DebugUiExt.EnableDebug();
                        rebootNeeded |= sp.DebugUiExt.IsAnyDebugEnabledWithReboot;
                    }
                }
            }
            return rebootNeeded;
        }

        void SelectProductViewModel_Loaded(object sender, object eventArgs)
        {
            // In the reboot-problem state the list is filled but not bound, and the wizard moves
            // straight on.
            if (AppUi.Current.RebootState == AppUi.RebootType.RebootProblem)
            {
                FillGrid();
                Wiz.NextButton();
            }
            else
            {
                if (_DataGridView == null)
                    _DataGridView = (Control as SelectProduct).DgvDisplay;

                // A null DataSource means first load; columns and binding are set once, so
                // returning here keeps earlier choices.
                if (_DataGridView.DataSource == null)
                {
                    CreateGridColumns();
                    FillGrid();
                    _DataGridView.DataSource = _InstalledProduct;
                }
            }
        }

        void CreateGridColumns()
        {
            // Automatic columns are off so only these three appear, in this order;
            // CellContentClick relies on the checkbox being column 0.
            _DataGridView.AutoGenerateColumns = false;

            DataGridViewCheckBoxColumn cbc = new DataGridViewCheckBoxColumn();
            cbc.DataPropertyName = "IsChecked";
            cbc.HeaderText = "Scan";
            cbc.SortMode = DataGridViewColumnSortMode.NotSortable;
            cbc.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            _DataGridView.Columns.Add(cbc);

            // Bound to WizProduct.DebugStr; items come from ProdDebug.Create, with Name as both
            // shown text and stored value.
            DataGridViewComboBoxColumn cmc = new DataGridViewComboBoxColumn();
            cmc.DataPropertyName = "DebugStr";
            cmc.HeaderText = "Debug";
            cmc.DataSource = ProdDebug.Create();
            cmc.DisplayMember = "Name";
            cmc.ValueMember = "Name";
            cmc.SortMode = DataGridViewColumnSortMode.Automatic;
            cmc.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            _DataGridView.Columns.Add(cmc);

            DataGridViewTextBoxColumn tbc = new DataGridViewTextBoxColumn();
            tbc.DataPropertyName = "DisplayName";
            tbc.HeaderText = "Product";
            tbc.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            tbc.ReadOnly = true;
            tbc.SortMode = DataGridViewColumnSortMode.Automatic;
            _DataGridView.Columns.Add(tbc);
        }

        // FillGrid
        void FillGrid()
        {
            // Rebuilt from AppUi's installed product list on each call, every product checked and
            // its text translated through the language database.
            _InstalledProduct = new SortableBindingList<WizProduct>();

            using (var sdb = App.Current.Sdb.OpenDbLang())
            {
                WizProduct wp;
                foreach (var p in AppUi.Current.InstalledProductList)
                {
                    wp = new WizProduct(p);
                    wp.IsChecked = true;
                    wp.SetTranslation(sdb);
                    _InstalledProduct.Add(wp);
                }
            }
        }

        internal void CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataGridView = sender as DataGridView;
            switch (e.ColumnIndex)
            {
                case 0: // Is Checked
                    // A header click has RowIndex -1 and is ignored.
                    if (e.RowIndex < 0)
                        break;
                    // EditedFormattedValue is read because the checkbox edit is not yet committed
                    // to the bound item when this event fires.
                    var row = dataGridView.Rows[e.RowIndex];
                    (row.DataBoundItem as WizProduct).IsChecked = (bool)row.Cells[0].EditedFormattedValue;
                    ScanRowChanged();
                    break;
            }
        }

        private void ScanRowChanged()
        {
            // Next stays enabled only while at least one row is checked; unchecking the last row
            // disables it.
            bool newValue = false;

            foreach (var p in _InstalledProduct)
            {
                if (p.IsChecked)
                    newValue = true;
            }

            _IsNextEnabled = newValue;
            Wiz.ButtonAction(WizButton.ButtonType.Next, _IsNextEnabled ? WizButton.Action.Enable : WizButton.Action.Disable);
        }

        internal void EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            DataGridView dataGridView = sender as DataGridView;
            Type type = dataGridView.CurrentCell.GetType();

            if (type.Equals(typeof(DataGridViewComboBoxCell)))
            {
                // Products with no ScanUiExt or debug extension only get the disabled option.
                // Under AutoLaunch no handler is attached, so list choices do not reach the debug
                // extension.
                ComboBox control = (e.Control as ComboBox);
                var sp = FindScanUiExt(_InstalledProduct[dataGridView.CurrentRow.Index].ShortName);
                if ((sp == null) || (sp.DebugUiExt == null))
                {
                    control.DataSource = SimpleDebug.CreateDisabledOnly();
                    return;
                }

                if (App.Current.CmdLine.IsCmdLineOption(CmdLineOption.AutoLaunch))
                    return;

                // The grid reuses its editing ComboBox across cells, so the handler is removed
                // before being added to avoid duplicate subscriptions.
                control.DropDownClosed -= DropDownClosed;
                control.DropDownClosed += DropDownClosed;
            }
        }

        private void DropDownClosed(object sender, EventArgs e)
        {
            var comboControl = sender as DataGridViewComboBoxEditingControl;
            ScanUiExt sp = FindScanUiExt(_InstalledProduct[comboControl.EditingControlRowIndex].ShortName);
            if ((sp != null) && (sp.DebugUiExt != null))
            {
                // The selected index is converted straight to SimpleDebug.StateType, so the list
                // items must follow the enum's order.
                sp.DebugUiExt.DebugState = SdConvert.ChangeType<SimpleDebug.StateType>(comboControl.SelectedIndex);

                if (sp.DebugUiExt.DebugState == SimpleDebug.StateType.Advanced)
                {
                    // Choosing Advanced opens a dialog on the product's UI view model; settings
                    // are saved only when the dialog returns true.
                    sp.CreateUiViewModel();
                    var dlg = new AdvDebugViewModel(sp.UiViewModel);
                    var showDialog = dlg.ShowDialog();
                    if ((!showDialog.GetValueOrDefault()) || (!showDialog.HasValue))
                        return;

                    sp.UiSettingsSave();
                }
            }
        }

        ScanUiExt FindScanUiExt(string shortName)
        {
            // Matches ShortName ignoring case and returns the first match, or null when none has
            // that name.
            return AppUi.Current.ScanUiExtList.Find(p => p.ShortName.Equals(shortName, StringComparison.OrdinalIgnoreCase));
        }

        internal void CellToolTipTextNeeded(DataGridViewCellToolTipTextNeededEventArgs e)
        {
        }

        bool IsAnyDebug()
        {
            ScanUiExt sp;
            foreach (var p in _InstalledProduct)
            {
                sp = FindScanUiExt(p.ShortName);
                if ((sp != null) && (sp.DebugUiExt != null))
                {
                    // Returns true at the first row whose debug state is not Disable, whether or
                    // not that row is checked.
                    if (sp.DebugUiExt.DebugState != SimpleDebug.StateType.Disable)
                        return true;
                }
            }
            return false;
        }

        DataGridView _DataGridView;
        /// <summary>
        /// The grid's data source and the list every method here walks; null until FillGrid runs.
        /// </summary>
        SortableBindingList<WizProduct> _InstalledProduct;
        bool _HaveAddedDebug;
    }
}
