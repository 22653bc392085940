/*
 * Builds the load-point report list for an SMRUiScan. The constructor decides whether copying is
 * offered and refreshes the checked-state binding. After that, the base class calls
 * CreateDisplayList, which reads sorted SmrLpFile rows from the database, tallies filter counts
 * and keeps only the rows the current filters allow. The built list is cached, so a repeat load
 * event reuses it, while a filter change rebuilds it.
 */
using System.Collections.Generic;
using Alvovio.Diag.Framework.Win;
using System.Windows;
using Alvovio.Diag.Framework;
using static Alvovio.Diag.Ui.ViewModel;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    public class LpReportUiScanViewModel : SMRUiScanViewModelBase
    {
        #region Private variables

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

        public LpReportUiScanViewModel(SMRUiScan sMRUiScan)
            : base(sMRUiScan)
        {
            // The copy button shows only when the database's FileNameOriginal is null or empty.
            _IsVisibleCopyButton = string.IsNullOrEmpty(App.Current.Sdb.FileNameOriginal);

            SmrItemCheck();
        }

        #endregion

        #region Create List

        protected override List<SmrItem> CreateDisplayList(bool isLoadedEvent)
        {
            // A load event with a cached list skips the database entirely; a filter change passes
            // isLoadedEvent false, so it always re-queries.
            if (isLoadedEvent && _SmrItemList != null)
            {
                return _SmrItemList;
            }

            _SmrItemList = new List<SmrItem>();

            // Counts are cleared first and then tallied for every row, including rows the filters
            // hide, so the dialog sees totals for the whole table.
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
    }
}
