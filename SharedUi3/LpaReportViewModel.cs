/*
 * Summarises load point analysis for the report page with a total file count and how many files
 * were verified by signature or by the reputation database. It also shows how many need more
 * checks, submission or investigation, each as a sentence with a percentage. All counts and the
 * detail grid are read once at construction when an application is running. The copy button
 * switches the surrounding tab control to its files tab and asks that page to display the files to
 * submit.
 */
namespace Alvovio.Diag.Ui.Net3
{
    using System.Windows;
    using System.Windows.Controls;

    using Framework;
    using Os;

    internal class LpaReportViewModel : UserControlViewModel<LpaReport>
    {
        private int _TotalCnt;
        private int _SigCnt;
        private int _GoodRepCnt;
        private int _BadRepCnt;
        /// <summary>
        /// Derived rather than queried, as whatever the signature and reputation counts leave of
        /// the total.
        /// </summary>
        private int _AddChksCnt;
        private int _SubmitCnt;
        private int _InvestigateCnt;

        public string TotalFiles { get { return string.Format("Analysis was performed on {0} files", _TotalCnt); } }
        /// <summary>
        /// Percentages come from GetPercent with the 0.0% format, so 50 of 200 gives 0.25, shown as
        /// "25.0% (50)".
        /// </summary>
        public string DigitalSigCount { get { return string.Format("{0:0.0%} ({1}) of the files were verified as good using their digital signature.", GetPercent(_SigCnt), _SigCnt); } }
        public string RepDbCount { get { return string.Format("{0:0.0%} ({1}) of the files were verified as good using the Alvovio Reputation database.", GetPercent(_GoodRepCnt), _GoodRepCnt); } }
        public string BadRepDbCount { get { return string.Format("{0:0.0%} ({1}) of the files were verified as bad by the Alvovio Reputation database.", GetPercent(_BadRepCnt), _BadRepCnt); } }
        public string AdditionalCheckCount { get { return string.Format("{0:0.0%} ({1}) of the files had additional checks run.", GetPercent(_AddChksCnt), _AddChksCnt); } }
        public string SubmitCount { get { return string.Format("{0:0.0%} ({1}) of the files should be manually verified or sent to Alvovio Security Response for verification.", GetPercent(_SubmitCnt), _SubmitCnt); } }
        public string InvestigateCount { get { return string.Format("{0:0.0%} ({1}) of the files should be investigated.", GetPercent(_InvestigateCnt), _InvestigateCnt); } }

        public Framework.Grid.ShGrid DisplayGrid { get; set; }

        public bool IsVisibleCopyButton { get; private set; }

        internal LpaReportViewModel(LpaReport lpaReport) : base(lpaReport) {
            if (App.Current != null) {
                Init();
            }
        }

        private void Init() {
            // The copy button is shown only when FileNameOriginal is null or empty.
            IsVisibleCopyButton = string.IsNullOrEmpty(App.Current.Sdb.FileNameOriginal);
            using (Db db = App.Current.Sdb.OpenDb()) {
                _TotalCnt = GetLpaFileCount(db);
               
                SmrLpRep smrLpRep = new SmrLpRep();
                _SigCnt = smrLpRep.GetSignedFileCount(db);
                _GoodRepCnt = smrLpRep.GetGoodRep(db);
                _BadRepCnt = smrLpRep.GetBadRep(db);
                // For example, a total of 200 with 120 signed, 50 good and 5 bad leaves 25 files
                // that had additional checks.
                _AddChksCnt = _TotalCnt - _SigCnt - _GoodRepCnt - _BadRepCnt;
                _SubmitCnt = smrLpRep.GetSubmitted(db);
                _InvestigateCnt = smrLpRep.GetInvestigated(db);

                DisplayGrid = new Os.LpaReport().CreateGrid(db);
                OnPropertyChanged("DisplayGrid");
            }
        }

        public void CopyFilesClicked() {
            // Walks up from the control through its TabItem to the TabControl that holds the files
            // tab.
            TabControl tabControl = ((Control as LpaReport).Parent as TabItem).Parent as TabControl;
            TabItem tabItem = tabControl.FindName("TabFiles") as TabItem;
            if (tabItem != null) {
                tabControl.SelectedItem = tabItem;
                ((tabItem.Content as SMRUiScanEx).ViewModel as SMRUiScanExVMLpa).DisplayFilesToSubmit(tabControl);
            }
        }
        private int GetLpaFileCount(Db db){
            Sql<Tables.SmrLpFileTbl> sql = new Sql<Tables.SmrLpFileTbl>(db);
            return sql.RowCount();
        }

        private float GetPercent(int value) {
            // Gives a ratio from 0 to 1 when value does not exceed the total, and the percent
            // format then multiplies it by 100.
            float percent = (float)(value) / (float)_TotalCnt;
            return percent;
        }
    }
}
