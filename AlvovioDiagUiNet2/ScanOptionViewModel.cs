/*
 * Backs the scan options form. The constructor translates every shared scan extension entry into
 * the current language and copies the list for the form. Continue saves the extension settings and
 * closes the form. Cancel discards the settings, sets IsCanceled and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net2
{
    class ScanOptionViewModel : FormViewModel<ScanOptions>
    {
        public List<ScanUiExt> ScanUiExtList { get; set; }

        public Boolean IsCanceled { get; private set; }

        UiProductScans _UiProductScan;
        public ScanOptionViewModel(UiProductScans uiProductScan)
        {
            _UiProductScan = uiProductScan;

            // The language database stays open only while the entries are translated and is
            // disposed even if a translation throws.
            using (DbLang lang = App.Current.Sdb.OpenDbLang())
            {
                foreach (ScanUiExt uiExt in AppUi.Current.ScanUiExtList)
                    uiExt.SetTranslation(App.Current.Iso, lang);
            }

            // The new list holds the same entry objects, so adding or removing items leaves
            // AppUi's list alone, but changes to an entry show in both.
            ScanUiExtList = new List<ScanUiExt>(AppUi.Current.ScanUiExtList);
        }

        internal void ContinueButtonClicked()
        {
            AppUi.Current.SaveScanUiExtSettings();
            ((SdForm)Control).Close();
        }

        internal void CancelButtonClicked()
        {
            AppUi.Current.CancelScanUiExtSettings();
            // This is set before Close so code that runs when the form closes already sees true;
            // the Continue path leaves it false.
            IsCanceled = true;            
            ((SdForm)Control).Close();
        }

    }
}
