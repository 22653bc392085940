/*
 * Summarizes how many load point files were analysed and how many were verified by signature, and
 * runs the follow-up work when the user closes the summary. Both constructors read the two counts
 * from the database once, through Init. Close either hands control back to the home view model
 * with an abort result or, when there is none, runs reputation collection and then the load point
 * tests on a background worker. It reports the switch between the two steps and finally reopens
 * the load point menu button.
 */
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    public class LpaNoRepDbViewModel : UserControlViewModel<LpaNoRepDb>
    {
        private BackgroundWorker _Bw = null;
        private ISMRHomeViewModel _ISMRHomeViewModel = null;
        private SMRHomePageButton _SMRHomePageButton = null;
        private int _LpaCnt = 0;
        private int _LpaUnSignedFileCnt = 0;

        /// <summary>
        /// True only after the second constructor, the one used from the home page.
        /// </summary>
        public bool IsCreatedByCode { get { return _SMRHomePageButton != null; } }
        public string ButtonText { get; set; }

        public string Total
        {
            get { return string.Format("Partial analysis was performed on {0} files.", _LpaCnt); }
        }

        /// <summary>
        /// Example: 200 files with 50 unsigned gives 150 signed and a ratio of 0.75, which the
        /// percent format shows as 75.00% (150).
        /// </summary>
        public string Signed
        {
            get { return string.Format("{0:0.00%} ({1}) were verified using their digital signiture",
                GetSignedPercent(),
                _LpaCnt - _LpaUnSignedFileCnt); 
            }
        }

        public string UpdateStatus { get; set; }
        public bool IsUpdating { get; set; }

        /// <summary>
        /// Used when the control is created from markup; the base constructor takes this control
        /// and makes the view model its DataContext.
        /// </summary>
        public LpaNoRepDbViewModel(LpaNoRepDb lpaNoRepDb)
            : base(lpaNoRepDb)
        {
            ButtonText = "Complete Report";

            Init();
        }

        /// <summary>
        /// Used from code; here the parameterless base constructor creates a new LpaNoRepDb by
        /// itself.
        /// </summary>
        public LpaNoRepDbViewModel(ISMRHomeViewModel iSMRHomeViewModel, SMRHomePageButton SMRHomePageButton)
        {
            ButtonText = "Save Report";
            IsUpdating = false;
            _ISMRHomeViewModel = iSMRHomeViewModel;
            _SMRHomePageButton = SMRHomePageButton;

            Init();
        }

        private void Init()
        {
            // The counts are read only here, so Total and Signed stay fixed while the control is
            // shown.
            using (Db db = App.Current.Sdb.OpenDb())
            {
                _LpaCnt = GetLpaFileCount(db);
                _LpaUnSignedFileCnt = new Os.SmrLpRep().GetUnSignedFileCount(db);
            }
        }

        public void Close()
        {
            // When a home view model is present, the update path is skipped entirely and the home
            // page exits with an Abort result.
            if (_ISMRHomeViewModel != null)
            {
                _ISMRHomeViewModel.ExitHome(GlobalSmr.FinalResultType.Abort);
                return;
            }
            else
            {
                // Convert view to update screen
                IsUpdating = true;
                // Each change is raised by hand because these auto-properties do not notify on
                // their own.
                OnPropertyChanged("IsUpdating");
                UpdateStatus = "Collecting reputation information";
                OnPropertyChanged("UpdateStatus");


                // Run in Background
                _Bw = new BackgroundWorker();
                _Bw.RunWorkerCompleted += LpaUpdateDone;
                // Must be set before LpaUpdate calls ReportProgress; otherwise BackgroundWorker
                // throws when progress is reported.
                _Bw.WorkerReportsProgress = true;
                _Bw.ProgressChanged += LpaUpdateProgressChanged;
                _Bw.DoWork += LpaUpdate;
                _Bw.RunWorkerAsync();
            }
        }

        private int GetLpaFileCount(Db db)
        {
            int retVal = 0; 

            Sql<SmrLpFileTbl> table = new Sql<SmrLpFileTbl>(db);
            retVal = table.RowCount();

            return retVal;
        }

        private float GetSignedPercent()
        {
            float val = (float)(_LpaCnt - _LpaUnSignedFileCnt) / _LpaCnt;
            return val;
        }

        private void LpaUpdate(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread: collection comes first, then a progress report marks the
            // start of the tests so the status text can change on the UI thread.
            new Os.SmrLpRep().Collect();

            _Bw.ReportProgress(0, null);

            new Os.SmrLpTest().Test();
        }

        void LpaUpdateProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            UpdateStatus = "Running load point analysis tests.";
            OnPropertyChanged("UpdateStatus");
        }

        /// <summary>
        /// Runs after both steps end, whether they succeeded or threw; it clicks the load point
        /// menu button and sends it an empty subcommand, ignoring any exception raised along the
        /// way.
        /// </summary>
        private void LpaUpdateDone(object sender, RunWorkerCompletedEventArgs e)
        {
            _Bw.RunWorkerCompleted -= LpaUpdateDone;
            _Bw.DoWork -= LpaUpdate;
            _Bw.ProgressChanged -= LpaUpdateProgressChanged;

            // update tab
            try
            {
                (AppUi.Current as AppUi3).MenuButtons.OnButtonClick(AppUi.Button.LoadPoint.ToString());
                (AppUi.Current as AppUi3).MenuButtons.OnButtonClick(AppUi.Button.LoadPoint.ToString()).OnSubCommand(
                    this, new MenuButtonArgs(string.Empty));
            }
            catch (Exception)
            {
            }


        }
    }
}
