/*
 * Loads a product's reports from the database into bindable view models. ProductModel looks up its
 * translated name, then queries report rows for its short name, split by best-practice category
 * and optionally by status, and wraps each row in a ReportModel. A ReportModel reads its content
 * lazily and only once, each part guarded by its own dirty flag: IsBodyRefreshed reads the status,
 * solution, overview and KB articles, and IsDetailsRefreshed reads the detail tests.
 * CopyToClipboard writes a report as plain text, and SetTranslation passes a new language down
 * from product to reports to lines.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.Grid;
using System.ComponentModel;
using Alvovio.Diag.Framework.WinApi;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Holds one product's short name, which is the key for every lookup, its translated name and
    /// its reports, all filled during construction.
    /// </summary>
    public class ProductModel
    {
        public string ShortName { get; set; }
        public LtString Name { get; set; }
        public ObservableCollection<ReportModel> ReportList { get; set; }

        /// <summary>
        /// ShortName must be set before SetName and GetReports because both query by it, and
        /// ReportList must exist before GetReports adds to it.
        /// </summary>
        public ProductModel(string shortName, TabReportViewModel.TabType reportType, SdRptTbl.StatusType tabType)
        {
            ShortName = shortName;
            SetName();
            ReportList = new ObservableCollection<ReportModel>();
            GetReports(reportType, tabType);   
        }

        /// <summary>
        /// Opens a language connection, looks up the product name by ShortName and wraps it for the
        /// current UI language; the connection is disposed on return.
        /// </summary>
        private void SetName()
        {
            using (DbLang dblang = App.Current.Sdb.OpenDbLang(new ObjectName()))
            {
                string text = SdProd.GetName(dblang, ShortName);
                Name = new LtString(text, App.Current.Iso, dblang);
            }
        }

        private void GetReports(TabReportViewModel.TabType reportType, SdRptTbl.StatusType tabType)
        {
            using (DbLang dblang = App.Current.Sdb.OpenDbLang(new ObjectName()))
            {
                // Any exception from building the query, the lookup or adding models is caught and
                // ignored, so ReportList keeps whatever reports were added before the failure,
                // possibly none.
                try
                {
                    Sql sql = new Sql(dblang, SdRptTbl.ToString());
                    sql.Where.And(SdRptTbl.ForProductFK, SqlWhere.Operator.EQ, ShortName);
                    // A BestPractice tab keeps only rows whose category equals
                    // PreProductBestPractice; every other tab type keeps rows whose category
                    // differs, so the two kinds of tab split the product's reports between them.
                    SqlWhere.Operator op = reportType == TabReportViewModel.TabType.BestPractice ? SqlWhere.Operator.EQ : SqlWhere.Operator.NEQ;
                    sql.Where.And(SdRptTbl.CategoryI, op, (int)SdProdScanTbl.CategoryType.PreProductBestPractice);
                    // NotSet applies no status filter, so rows of every status are listed
                    // together.
                    if (tabType != SdRptTbl.StatusType.NotSet)
                    {
                        sql.Where.And(SdRptTbl.StatusI, SqlWhere.Operator.EQ, (int)tabType);
                    }

                    sql.AddOrderBy(SdRptTbl.StatusI, SqlInst.OrderBy.Desc);
                    List<SdRpt> list = TableRow<SdRpt, SdRptTbl>.LookupList(sql) as List<SdRpt>;
                    foreach (SdRpt sdRpt in list)
                    {
                        // The open connection is passed along so each title is translated before
                        // the connection is disposed.
                        AddReportModel(sdRpt, dblang);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Status and the info row id are kept for the later lazy body read, and Source is kept as
        /// the key for the detail rows.
        /// </summary>
        private void AddReportModel(SdRpt sdRpt, DbLang dblang)
        {
            ReportModel model = new ReportModel(this, sdRpt.Status, sdRpt.RptInfoRowId);
            model.Title = new LtString(sdRpt.Title, App.Current.Iso, dblang);
            model.Source = sdRpt.Source;
            ReportList.Add(model);
        }

        /// <summary>
        /// Only report lines are re-translated; titles and KB entries keep their current text.
        /// </summary>
        public void SetTranslation(string isoLang, DbLang dbLang)
        {
            foreach (ReportModel model in this.ReportList)
            {
                model.SetTranslation(isoLang, dbLang);
            }
        }
    }

    /// <summary>
    /// View model for one report and the product it belongs to; it raises change notifications when
    /// lazy loading replaces KbList or DetailGrid.
    /// </summary>
    public class ReportModel : UiPropertyChange
    {
        /// <summary>
        /// Returns 0 while KbList is null; the KB click handler uses the count to choose between
        /// opening a single article and showing a menu.
        /// </summary>
        public int KbListCount
        {
            get
            {
                if (this.KbList != null)
                {
                    return this.KbList.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        public ProductModel Parent 
        { 
            get
            {
                return _ParentProductModel; 
            }
        }

        public ObservableCollection<RptKb> KbList { get; set; }

        public ObservableCollection<RptTest> DetailList 
        {
            get
            {
                return _DetailList;
            }
            set
            {
                _DetailList = value;
            }
        }

        public Framework.Grid.ShGrid DetailGrid { get; set; }
        public ObservableCollection<LineModel> LineList { get; set; }
        public LtString Title { get; set; }
        internal ObjectName Source { get; set; }

        /// <summary>
        /// Returns the instance itself, which gives bindings a property path to the whole model.
        /// </summary>
        public ReportModel ReportObject
        {
            get
            {
                return this;
            }
        }

        // The body and the details are created after the report has been displayed.
        // The bodyIGrid needs created to display all the data and is created for all reports;
        // therefore, the IsBodyDirty is set to false after the first creation.
        bool _IsDetailListDirty = true;
        bool _IsBodyDirty = true;

        /// <summary>
        /// Chooses the ReadDetails path: false adds RptTest items to DetailList, true builds a
        /// TestResults grid and publishes it as DetailGrid.
        /// </summary>
        bool _IsUsingTestResults = false;
        private ProductModel _ParentProductModel;
        private SdRptTbl.StatusType _Status;
        private long _RptInfoRowId;
        private ObservableCollection<RptTest> _DetailList;

        /// <summary>
        /// Creates empty collections, so counts and loops work before any lazy read has run.
        /// </summary>
        private ReportModel()
        {
            LineList = new ObservableCollection<LineModel>();
            KbList = new ObservableCollection<RptKb>();
            _DetailList = new ObservableCollection<RptTest>();
        }

        public ReportModel(ProductModel parentModel, SdRptTbl.StatusType status, Int64 rptInfoRowId)
            : this()
        {
            _ParentProductModel = parentModel;
            this._Status = status;
            this._RptInfoRowId = rptInfoRowId;
        }
        /// <summary>
        /// Returns true only on the first call, which runs ReadBody; later calls return false
        /// without opening a connection. The flag is cleared before reading, so if ReadBody throws,
        /// the body is not read again.
        /// </summary>
        public bool IsBodyRefreshed()
        {
            if (_IsBodyDirty)
            {
                _IsBodyDirty = false;
                ReadBody();
                return true;
            }
            return false;
        }        
        
        private void ReadBody()
        {
            using (DbLang dbl = App.Current.Sdb.OpenDbLang(new ObjectName()))
            {
                //
                // First line list must be status
                //
                string statusStr = GetStatusStr(_Status);
                AddLineList(dbl, "Status", statusStr);

                // The info row id given at construction selects the stored RptInfo; its solution
                // and overview become the lines after Status when they are not empty.
                RptInfo rptInfo = SdVarClass.Lookup<RptInfo>(dbl, _RptInfoRowId, App.Current.ExecutionDir);
                AddLineList(dbl, "Solution", rptInfo.Solution);
                AddLineList(dbl, "Overview", rptInfo.Overview);

                // KbList is replaced by a new collection rather than filled, and KbListCount has
                // no notification of its own, so it is raised here for bindings to update.
                this.KbList = new ObservableCollection<RptKb>(rptInfo.RptKbList);
                OnPropertyChanged("KbListCount");

                foreach (RptKb kb in this.KbList)
                {
                    kb.SetTranslation(App.Current.Iso, dbl);
                }
            }
        }

        /// <summary>
        /// Skips a null or empty value; for example, a report with no solution shows only the
        /// Status and Overview lines.
        /// </summary>
        private void AddLineList(DbLang dbLang, string col0, string col1)
        {
            if (!string.IsNullOrEmpty(col1))
            {
                LineModel line = new LineModel(col0, col1);
                line.SetTranslation(App.Current.Iso, dbLang);
                LineList.Add(line);
            }
        }

        /// <summary>
        /// Maps a status to its label; for example, Warning gives "Warning", while any status not
        /// listed, such as GenError, gives "Unknown".
        /// </summary>
        private string GetStatusStr(SdRptTbl.StatusType status)
        {
            string statusStr;
            switch (status)
            {
                case SdRptTbl.StatusType.Error: statusStr = "Error"; break;
                case SdRptTbl.StatusType.Warning: statusStr = "Warning"; break;
                case SdRptTbl.StatusType.Ok: statusStr = "Ok"; break;
                case SdRptTbl.StatusType.BUG: statusStr = "Unable to capture all of the data."; break;
                default: statusStr = "Unknown"; break;
            }

            return statusStr;
        }

        /// <summary>
        /// Follows the same run-once pattern as IsBodyRefreshed, but for ReadDetails.
        /// </summary>
        public bool IsDetailsRefreshed()
        {
            if (_IsDetailListDirty)
            {
                _IsDetailListDirty = false;
                ReadDetails();
                return true;
            }
            return false;
        }

        private void ReadDetails()
        {
            TestResults testResults = null;
            if (_IsUsingTestResults)
            {
                testResults = new TestResults();
            }

            using (DbLang dbLang = App.Current.Sdb.OpenDbLang(new ObjectName()))
            {
                // Each row found by this report's Source points through VarClassRowId to a stored
                // object, which is looked up and cast to the type of the chosen path.
                List<SdRow> rowList = SdRow.LookupList(dbLang, this.Source) as List<SdRow>;

                foreach (SdRow sdRow in rowList)
                {
                    if (!_IsUsingTestResults)
                    {
                        RptTest rptTest = SdVarClass.Lookup(dbLang, sdRow.VarClassRowId, App.Current.ExecutionDir) as RptTest;
                        // Translated before it is added, so the bound list never shows
                        // untranslated text.
                        rptTest.Translate(dbLang, App.Current.Iso);

                        this.DetailList.Add(rptTest);
                    }
                    else
                    {
                        TestResult test = SdVarClass.Lookup(dbLang, sdRow.VarClassRowId, App.Current.ExecutionDir) as TestResult;
                        testResults.Add(test);
                    }
                }

                if (_IsUsingTestResults)
                {
                    // The grid is filled only after all results are collected, then published
                    // through DetailGrid with a notification.
                    testResults.FillGridWithResults();

                    this.DetailGrid = testResults.Grid;
                    OnPropertyChanged("DetailGrid");
                }
            }
        }

        /// <summary>
        /// Writes the title and product, the body lines, the KB articles and the details, each
        /// block preceded by a blank line.
        /// </summary>
        public void CopyToClipboard(StringBuilder clipBoardData)
        {
            clipBoardData.AppendLine("Title: " + Title.Text);
            clipBoardData.AppendLine("Product: " + this._ParentProductModel.Name);

            if (this.LineList.Count > 0)
            {
                clipBoardData.AppendLine();
            }

            foreach (LineModel lineModel in LineList)
            {
                lineModel.CopyToClipboard(clipBoardData);
            }

            if (KbList.Count > 0)
            {
                clipBoardData.AppendLine();
                clipBoardData.AppendLine("Alvovio articles:");

                foreach (RptKb kb in KbList)
                {
                    clipBoardData.AppendLine();
                    kb.CopyToClipboard(clipBoardData, false);
                }
            }

            // Loads the details if they were never read, so the copy includes them even when the
            // details were never expanded; the body is not loaded here, so lines and articles
            // appear only if IsBodyRefreshed has already run.
            IsDetailsRefreshed();
            if (DetailList.Count > 0)
            {
                clipBoardData.AppendLine();
                clipBoardData.AppendLine("Details:");
                foreach (RptTest test in DetailList)
                {
                    // A separator goes before each test and once after the last, so every test is
                    // framed.
                    clipBoardData.AppendLine("------------------------------------------------------------------------------------------------------------------");
                    test.CopyToClipboard(clipBoardData);
                }

                clipBoardData.AppendLine("------------------------------------------------------------------------------------------------------------------");
            }
        }

        public void SetTranslation(string isoLang, DbLang dbLang)
        {
            foreach (LineModel model in this.LineList)
            {
                model.SetTranslation(isoLang, dbLang);
            }
        }

    }
}
