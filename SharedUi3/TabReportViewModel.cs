/*
 * Drives a tabbed report or best-practice view: it builds five TabReportModel tabs, one per
 * status, in the order of TabReportModel.Type so a tab's position equals its Type index. A menu
 * button created in the constructor lists the products found in the report table and raises
 * sub-commands that select a tab by status. Tab counts are refreshed on every load, and selection
 * changes are pushed to TabChanged subscribers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using System.Collections.ObjectModel;
using static Alvovio.Diag.Ui.ViewModel;

namespace Alvovio.Diag.Ui.Net3
{
    public class TabReportViewModel : UserControlViewModel<TabReport>
    {
        private MenuButton _MenuButton = null;

        /// <summary>
        /// These numeric values are also passed to MenuButton as the button id.
        /// </summary>
        public enum TabType { Report = 5, BestPractice = 6 };
        public ObservableCollection<TabReportModel> TabList { get; set; }
        private TabReportModel _SelectedItem ;

        /// <summary>
        /// Assigning fires TabChanged with the new tab even when it equals the current one, but
        /// does not raise PropertyChanged; callers raise that themselves.
        /// </summary>
        public TabReportModel SelectedItem
        {
            get { return _SelectedItem; }
            set 
            { 
                _SelectedItem = value;
                if (this.TabChanged != null)
                {
                    this.TabChanged(this._SelectedItem);
                }
            }
        }

        internal delegate void TabChangedHandler(TabReportModel tabReportModel);
        internal event TabChangedHandler TabChanged;

        public TabReportViewModel.TabType ReportType { get; set; }

        public TabReportViewModel(TabReportViewModel.TabType tabType)
        {
            this.ReportType = tabType;
            Created += new ViewModelEventHandler(TabReportViewModel_Created);
            Loaded += new ViewModelEventHandler(TabReportViewModel_Loaded);
            // Best-practice views use Button7 and report views Button9.
            _MenuButton = new MenuButton(this, (int)tabType, (tabType == TabReportViewModel.TabType.BestPractice) ? AppUi.Button.Button7: AppUi.Button.Button9, tabType.ToString(), "/SharedUi3;component/Images/Reports_reflective_24.png","/SharedUi3;component/Images/Reports_reflective_24_gray.png");
            _MenuButton.SubCommand += new EventHandler<MenuButtonArgs>(TabReportViewModel_SubCommand);
        }

        private void TabReportViewModel_Loaded(object sender, object eventArgs)
        {
            foreach (TabReportModel tabReportModel in TabList)
            {
                tabReportModel.UpdateCount();
            }
            OnPropertyChanged("TabList");
            SetProductFilter();
        }

        private void SetProductFilter()
        {
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                Sql<SdRptTbl> sql = new Sql<SdRptTbl>(db);
                // Selects distinct product keys under the same category split as
                // TabReportModel.GetCount, so the product list matches the tabs' rows.
                sql.AddFieldKeyword(SdRptTbl.ForProductFK, SqlInst.Keyword.Distinct);
                SqlWhere.Operator opr = (ReportType == TabType.BestPractice) ? SqlWhere.Operator.Equal : SqlWhere.Operator.Unequal;
                sql.Where.And(SdRptTbl.CategoryI, opr, 7);
                // The list is replaced on every load, so products that disappear from the table
                // drop out.
                _MenuButton.ProductList = new List<Product>();
                DataTable result = sql.ExecuteRows(DbException.Throw.Yes);
                foreach (DataRow productRow in result.Rows)
                {
                    // Rows whose product key is null or empty are skipped; DBNull.ToString() gives
                    // an empty string, so database nulls are caught here too.
                    if (!string.IsNullOrEmpty(productRow.ItemArray[0].ToString()))
                    {
                        _MenuButton.ProductList.Add(new Product(productRow.ItemArray[0].ToString()));
                    }
                }
                _MenuButton.DisplayProductList();
            }
        }

        private void TabReportViewModel_SubCommand(object sender, MenuButtonArgs e)
        {
            // Tabs are built on demand if Created has not yet run, since the lookup below reads
            // TabList.
            if (TabList == null)
            {
                CreateTabs();
            }
            // 4 is the All index; All and any status not listed keep it, e.g. Info selects the All
            // tab.
            int index = 4;
            SdRptTbl.StatusType status = SdConvert.GetEnumItem<SdRptTbl.StatusType>(e.SubCommand);
            switch (status)
            {
                case SdRptTbl.StatusType.Error: index = (int)TabReportModel.Type.Error; break;
                case SdRptTbl.StatusType.Warning: index = (int)TabReportModel.Type.Warning; break;
                case SdRptTbl.StatusType.Unknown: index = (int)TabReportModel.Type.NoData; break;
                case SdRptTbl.StatusType.Ok: index = (int)TabReportModel.Type.Ok; break;
                case SdRptTbl.StatusType.All: break;
            }
            this.SelectedItem = TabList[index];
            OnPropertyChanged("SelectedItem");
        }

        void TabReportViewModel_Created(object sender, object eventArgs)
        {
            if (TabList == null)
            {
                CreateTabs();
            }
        }

        /// <summary>
        /// Tabs are added in Type order, which the TabList[index] lookups rely on.
        /// </summary>
        void CreateTabs()
        {
            TabList = new ObservableCollection<TabReportModel>();
            TabList.Add(new TabReportModel(this, SdRptTbl.StatusType.Error, ReportType));
            TabList.Add(new TabReportModel(this, SdRptTbl.StatusType.Warning, ReportType));
            TabList.Add(new TabReportModel(this, SdRptTbl.StatusType.Unknown, ReportType));
            TabList.Add(new TabReportModel(this, SdRptTbl.StatusType.Ok, ReportType));
            TabList.Add(new TabReportModel(this, SdRptTbl.StatusType.All, ReportType));

            // Selects the first tab with rows; e.g. counts of Error 0 and Warning 3 pick Warning.
            // Because All counts every row, the fallback to the Error tab only applies when All is
            // also 0 or the count query fails.
            foreach (TabReportModel tabReportModel in TabList)
            {
                tabReportModel.UpdateCount();
                if (tabReportModel.TotalCount > 0)
                {
                    SelectedItem = tabReportModel;
                    break;
                }
            }
            if (SelectedItem == null)
            {
                SelectedItem = TabList[0];
            }
            OnPropertyChanged("TabList");
            OnPropertyChanged("SelectedItem");
        }
    }
}
