/*
 * View model for scan options. On construction it applies the current language's translations to
 * each entry of the application-wide ScanUiExt list and binds a new list of those entries.
 * ContinueButClicked saves the settings through AppUi.
 */
using Alvovio.Diag.Framework;
using System.Collections.Generic;
using Alvovio.Diag.Ui.Net3;

namespace Alvovio.Diag.Ui.Net3
{
    public class ScanOptionsViewModel : WindowViewModel<ScanOptions>
    {
        UiProductScans _UiProductScan;

        public List<ScanUiExt> ScanUiExtList { get; set; }

        public ScanOptionsViewModel(UiProductScans uiProductScan)
        {
            _UiProductScan = uiProductScan;
            // The language database is open only while the translations are set.
            using (DbLang lang = App.Current.Sdb.OpenDbLang(new ObjectName()))
            {
                foreach (ScanUiExt scanUiExt in AppUi.Current.ScanUiExtList)
                {
                    scanUiExt.SetTranslation(App.Current.Iso, lang);
                }
            }
            ScanUiExtList = new List<ScanUiExt>(AppUi.Current.ScanUiExtList);
        }

        internal void ContinueButClicked()
        {
            AppUi.Current.SaveScanUiExtSettings();
        }
    }
}
