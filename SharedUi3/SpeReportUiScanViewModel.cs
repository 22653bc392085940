/*
 * Builds the list of scanned items for a report view from the open database. Each file record,
 * taken in the order SmrFile.LookupListSorted returns, is counted by type and status in the shared
 * filters. It is kept only when the filters allow it to be shown. The list is cached, and a call
 * made for the loaded event reuses the cached list.
 */
using System.Collections.Generic;
using System.Windows;
using Alvovio.Diag.Framework.WinApi;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
namespace Alvovio.Diag.Ui.Net3
{

    public class SpeReportUiScanViewModel : SMRUiScanViewModelBase
    {
        private List<SmrItem> _SmrItemList;

        private bool _IsVisibleCopyButton;
        public override bool IsVisibleCopyButton
        {
            get { return _IsVisibleCopyButton; }
        }

        public SpeReportUiScanViewModel(SMRUiScan sMRUiScan)
            :base(sMRUiScan)
        {
            // The copy button is visible only when the database's FileNameOriginal is null or
            // empty.
            _IsVisibleCopyButton = string.IsNullOrEmpty(App.Current.Sdb.FileNameOriginal);
        }

        protected override List<SmrItem> CreateDisplayList(bool isLoadedEvent)
        {
            // Any other call rebuilds the list from the database, which lets a filter change take
            // effect.
            if ((isLoadedEvent) && (_SmrItemList != null))
                return _SmrItemList;

            _SmrItemList = new List<SmrItem>();
            // Counts are reset first, so after the loop they reflect only this pass, including
            // files that the filters hide.
            SmrItemFilters.ResetFilterCounts();
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
                foreach (SmrFile smrFile in SmrFile.LookupListSorted(db))
                {
                    SmrItemFilters.AddFilterCounts(smrFile.SmrType, smrFile.Status);
                    if (SmrItemFilters.IsSmrProgramDisplayed(smrFile.SmrType, smrFile.Status))
                        _SmrItemList.Add(new SpeDbSmrItem(smrFile));
                }

            return _SmrItemList;
        }

    }

}
