/*
 * Load-point view for the extended scan screen. It sets up copy-style grid headers and the score
 * range, and builds its list from sorted SmrLpFile rows through the current filters.
 * DisplayFilesToSubmit instead fills the list with the files whose StatusI equals the given value,
 * highest Score_LTH first. After that fill, it starts a BackgroundWorker whose completion runs the
 * copy step, so the copy happens after DisplayFilesToSubmit has returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    class SMRUiScanExVMLpa : SMRUiScanExVM
    {
        #region Private Variables

        BackgroundWorker _Bw;
        List<SmrItem> _SmrItemList;
        bool _IsVisibleCopyButton;

        #endregion

        #region Public Properties

        public override bool IsVisibleCopyButton
        {
            get { return _IsVisibleCopyButton; }
        }

        #endregion

        #region Constructor

        public SMRUiScanExVMLpa(SMRUiScanEx SMRUiScanEx)
            : base(SMRUiScanEx)
        {
            _IsVisibleCopyButton = string.IsNullOrEmpty(App.Current.Sdb.FileNameOriginal);

            SMRUiScanEx.CreateGridViewHeaders(SMRUiScanEx.HeaderType.LpaCopy);

            SmrItemFilters.SetMinMax();

            // The worker only sleeps briefly. Its RunWorkerCompleted handler is raised back on the
            // UI thread and calls ButtonCopy, so the copy dialog appears after the list has been
            // displayed.
            _Bw = new BackgroundWorker();
            _Bw.RunWorkerCompleted += CopyTimerDone;
            _Bw.DoWork += CopyTimerWait;
        }

        #endregion

        #region Create List

        protected override List<SmrItem> CreateDisplayList(bool isLoadedEvent)
        {
            // Load events reuse the cached list, while other calls re-query and recount the
            // filters.
            if (isLoadedEvent && _SmrItemList != null)
            {
                return _SmrItemList;
            }

            _SmrItemList = new List<SmrItem>();

            SmrItemFilters.ResetFilterCounts();

            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                foreach (SmrLpFile smrProgramLp in SmrLpFile.LookupListSorted(db))
                {
                    SmrItemFilters.AddFilterCounts(smrProgramLp.FileType, smrProgramLp.Status);

                    if (SmrItemFilters.IsSmrProgramDisplayed(smrProgramLp.FileType, smrProgramLp.Status))
                    {
                        _SmrItemList.Add(new LpSmrItem(smrProgramLp));
                    }
                }
            }

            return _SmrItemList;
        }

        #endregion

        #region Filter

        public override void FilterClick(object sender, EventArgs e)
        {
            // Passing true makes the dialog expose the score range; the list is rebuilt only when
            // the dialog returns true.
            bool? result = new SMRUiFilterViewModel(SmrItemFilters, true).ShowDialog();

            if (result.HasValue && result.Value)
            {
                DisplaySmrItemList(false);
            }
        }

        #endregion

        public void DisplayFilesToSubmit(TabControl parent)
        {
            // CreateDisplayList must have run first, because the cached list is cleared in place
            // rather than recreated.
            _SmrItemList.Clear();
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                Sql sql = new Sql(db, Tables.SmrLpFileTbl.ToString());
                sql.AddOrderBy(Tables.SmrLpFileTbl.Score_LTH, SqlInst.OrderBy.Descending);
                // Only rows whose StatusI equals 5 are taken, ordered by Score_LTH descending; the
                // filters are not applied here.
                sql.Where.And(Tables.SmrLpFileTbl.StatusI, SqlWhere.Operator.Equals, 5);

                // A failing lookup keeps whatever rows were added before the failure.
                try
                {
                    foreach (SmrLpFile smrProgramLp in SmrLpFile.LookupList(sql))
                    {
                        _SmrItemList.Add(new LpSmrItem(smrProgramLp, true));
                    }
                }
                catch (Exception)
                {
                }
            }

            // Passing true makes CreateDisplayList return this freshly filled list instead of
            // re-querying the database.
            DisplaySmrItemList(true);
            SmrItemCheck();
            _Bw.RunWorkerAsync();
        }

        void CopyTimerWait(object sender, DoWorkEventArgs e)
        {
            // Sleeps 5 milliseconds, only to delay the completion callback.
            Thread.Sleep(5);
        }

        void CopyTimerDone(object sender, RunWorkerCompletedEventArgs e)
        {
            ButtonCopy(null, null);
        }
    }
}
