/*
 * Lists stored autorun entries as an expandable grid, where each row shows a drive and, when
 * expanded, the text of its file. When an application is running, the constructor opens the
 * database, builds the header and rows, and publishes the grid. The hosting tab is shown on load
 * only if at least one entry was added, and entries with Warning status are skipped.
 */
namespace Alvovio.Diag.Ui.Net3 {
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Framework;
    using Framework.Grid;
    using Os;
    using Tables;

    internal class LpaAutoRunViewModel : UserControlViewModel<LpaAutoRun> {
        /// <summary>
        /// Open only during Init so the grid helpers can read from it, and reset to null
        /// afterwards.
        /// </summary>
        private Db _Db;
        private Framework.Grid.ShGrid _Grid = new Framework.Grid.ShGrid();
        /// <summary>
        /// Starts collapsed and becomes visible as soon as any row is added.
        /// </summary>
        private Visibility _TabVisibility = Visibility.Collapsed;
        public Framework.Grid.ShGrid DisplayGrid { get; set; }

        internal LpaAutoRunViewModel(LpaAutoRun lpaAutoRun) : base(lpaAutoRun) {
            if (App.Current != null) {
                base.Loaded += new Alvovio.Diag.Ui.ViewModel.ViewModelEventHandler(LpaAutoRunViewModel_Loaded);
                Init();
            }
        }
        /// <summary>
        /// Expects the control's parent to be a TabItem and applies the visibility decided while
        /// building rows.
        /// </summary>
        private void LpaAutoRunViewModel_Loaded(object sender, object eventArgs) {
            ((Control as LpaAutoRun).Parent as TabItem).Visibility = _TabVisibility;
            ((Control as LpaAutoRun).Parent as TabItem).InvalidateVisual();
        }
        private void Init() {
            using (_Db = App.Current.Sdb.OpenDb()) {
                DisplayGrid = CreateGrid();
                OnPropertyChanged("DisplayGrid");
            }
            _Db = null;
        }
        private Framework.Grid.ShGrid CreateGrid() {
            CreateHeader();
            AddAutoRuns();
            return _Grid;
        }
        private void CreateHeader() {
            _Grid.Headers.Add(new ExpanderHeader());
            _Grid.Headers.Add(new Header());
            _Grid.ShowGridLines = false;
        }

        private void AddAutoRuns() {
            AutoRuns autoRuns = null;
            // An exception while reading the list stops adding rows, but rows already added
            // remain.
            try {
                autoRuns = DbVarClass<AutoRuns>.Lookup(_Db, App.Current.ExecutionDir);
                foreach (AutoRun item in autoRuns.AutoRunList) {
                    if (item.Status != SdRptTbl.StatusType.Warning) {
                        AddAutoRun(item);
                        _TabVisibility = Visibility.Visible;
                    }
                }
            } catch (Exception) {
                // Not possible to display.
            }
        }
        private void AddAutoRun(AutoRun autoRun) {
            Row row = new Row();
            row.Cells.Add(new ExpanderCell(true));
            TextCell textCell = new TextCell(autoRun.Drive);
            textCell.ShGrid = new TestsSingleCol( new string[]{ GetFileText(autoRun.FileId)} );
            row.Cells.Add(textCell);
            _Grid.Rows.Add(row);
        }
        private string GetFileText(long fileId) {
            try {
                // Failures are swallowed, and the fixed error text below appears in the expanded
                // cell instead.
                return TextFileCollector.GetFile(_Db, fileId, FsFiles.FormatType.Lines);
            } catch (Exception) {
            }
            return "Error accessing file from the database.";
        }
   }
}
