/*
 * Represents one status tab of a report view: from its status and report kind it picks a localized
 * header key and an icon out of two lookup tables, and counts matching report rows in the
 * database. Both tables are indexed by the Type enum, and MapToIndex turns a status into that row
 * index. The parent view model builds one model per status and calls UpdateCount again when it
 * reloads.
 */
using System;
using System.Linq;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using Alvovio.Diag.Ui.Net3;
using Alvovio.Diag.Tables;
using System.Collections.ObjectModel;

namespace Alvovio.Diag.Ui.Net3
{
    public class TabReportModel : UiPropertyChange
    {        
        /// <summary>
        /// Row order must follow the Type enum (Error, Warning, NoData, Ok, All); column 0 is a
        /// language key and column 1 an image file name, left empty for All.
        /// </summary>
        private static string[,] ReportHeader = { { "Error_LT", "Status_Update_Critical32.gif" }, { "Warning_LT", "Status_Update_Warning32.gif" }, { "NoData_LT", "Status_Update_Unknown32.png" }, { "Ok_LT", "Status_Update_Success32.gif" }, { "All_LT", "" } };
        private static string[,] BestPracticeHeader = { { "NotRecommended_LT", "Status_Update_Critical32.gif" }, { "NotCompliant_LT", "Status_Update_Warning32.gif" }, { "NoData_LT", "Status_Update_Unknown32.png" }, { "Compliant_LT", "Status_Update_Success32.gif" }, { "All_LT", "" } };
        public enum Type { Error, Warning, NoData, Ok, All };
        public string IconSource { get; private set; }
        public SdRptTbl.StatusType TabType { get; set; }
        public TabReportViewModel.TabType ReportType { get; set; }
        public LtString Header { get; set; }
        public int TotalCount { get; set; }
        public ObservableCollection<ProductModel> ProductList { get; set; }
        public TabReportModel TabReportModelObj
        {
            get { return this; }
        }
        public TabReportViewModel ParentVM { get; set; }
        public TabReportModel()
        {
            ProductList = new ObservableCollection<ProductModel>();
        }

        public TabReportModel(TabReportViewModel parentVM, SdRptTbl.StatusType tabType, TabReportViewModel.TabType reportType)
            : this()
        {
            this.ParentVM = parentVM;
            this.TabType = tabType;
            this.ReportType = reportType;
            SetHeader();
            SetIcon();
            // Header and icon are chosen before the count, and all three depend on TabType and
            // ReportType having been assigned first.
            UpdateCount();
        }

        public void UpdateCount()
        {
            // TotalCount does not raise change notification by itself, so the event is raised here
            // explicitly.
            this.TotalCount = GetCount(new ObjectName(), this.ReportType, this.TabType);
            OnPropertyChanged("TotalCount");
        }

        /// <summary>
        /// Returns the language key for a status, e.g. BestPractice with Warning gives
        /// "NotCompliant_LT"; any report type other than Report reads the best-practice table.
        /// </summary>
        public static string GetStatusStr(TabReportViewModel.TabType reportType, SdRptTbl.StatusType status)
        {
            string[,] header = reportType == TabReportViewModel.TabType.Report ? ReportHeader : BestPracticeHeader;
            return header[MapToIndex(status), 0];
        }
        
        private void SetHeader()
        {
            string[,] header = ReportType == TabReportViewModel.TabType.Report ? ReportHeader : BestPracticeHeader;
            using (DbLang dbLang = App.Current.OpenDbLang(new ObjectName()))
            {
                this.Header = new LtString(header[MapToIndex(), 0], App.Current.Iso, dbLang);
            }
        }

        private void SetIcon()
        {
            string[,] header = ReportType == TabReportViewModel.TabType.Report ? ReportHeader : BestPracticeHeader;
            // For the All row the file name is empty, so IconSource stays null.
            if (!String.IsNullOrEmpty(header[MapToIndex(), 1]))
            {
                IconSource = "/SharedUi3;component/Images/" + header[MapToIndex(), 1]; 
            }
        }
        
        private int MapToIndex()
        {
            return MapToIndex(this.TabType);
        }
        /// <summary>
        /// Statuses outside the five listed, such as Info, fall back to the NoData row.
        /// </summary>
        private static int MapToIndex(SdRptTbl.StatusType status)
        {
            switch (status)
            {
                case SdRptTbl.StatusType.Error: return (int)Type.Error;
                case SdRptTbl.StatusType.Warning: return (int)Type.Warning;
                case SdRptTbl.StatusType.Unknown: return (int)Type.NoData;
                case SdRptTbl.StatusType.Ok: return (int)Type.Ok;
                case SdRptTbl.StatusType.All: return (int)Type.All;
                default: return (int)Type.NoData;
            }
        }

        public static int GetCount(ObjectName objectName, TabReportViewModel.TabType reportType, SdRptTbl.StatusType tabType)
        {
            int totalCount = 0;
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                // A DbException from the query is swallowed and leaves the count at 0.
                try
                {
                    Sql<SdRptTbl> sql = new Sql<SdRptTbl>(db);
                    // Best-practice tabs count rows whose category equals 7 and report tabs count
                    // all others, the same split SetProductFilter uses.
                    sql.Where.And(SdRptTbl.CategoryI, (reportType == TabReportViewModel.TabType.BestPractice) ? SqlWhere.Operator.Equal : SqlWhere.Operator.Unequal, 7);
                    // The All tab applies no status filter, so it counts every row of its
                    // category.
                    if (tabType != SdRptTbl.StatusType.All)
                    { 
                        sql.Where.And(SdRptTbl.StatusI, SqlWhere.Operator.Equal, (int)tabType); 
                    }
                    totalCount = sql.RowCount();
                }
                catch (DbException) { }
            }
            return totalCount;
        }
    }
}
