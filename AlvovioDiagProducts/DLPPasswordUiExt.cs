/*
 * Adds a password-entry page to the scan UI for the product held in ProductWrite. CreateUi must
 * run first: it builds the view model that owns the DLPPasswordUi control, wraps the product name
 * in a translatable string, and adds this object to the app's scan UI list. DisplayName and
 * SetTranslation depend on that string. UiSettingsSave copies the typed password onto
 * ProductWrite, and restore and clear do nothing.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Products
{
    class DLPPasswordUiExt : ScanUiExt
    {
        LtString _DisplayName;

        public override string DisplayName
        {
            get
            {
                return _DisplayName.Text;
            }
        }

        public override string ShortName
        {
            get
            {
                return ProductWrite.ShortName;
            }
        }

        public override SdProdTbl.ProductStatus Status
        {
            get
            {
                return ProductWrite.Status;
            }
        }

        public override void CreateUi()
        {
            UiViewModel = new DLPPasswordViewModel();
            _DisplayName = new LtString(ProductWrite.Name);
            AppUi.Current.ScanUiExtList.Add(this);
        }

        /// <summary>
        /// This needs ProductWrite to be an Enforce and UiViewModel to hold a DLPPasswordUi
        /// control, or the casts fail at run time.
        /// </summary>
        public override void UiSettingsSave()
        {
            (ProductWrite as Enforce).Password = ((DLPPasswordUi)((DLPPasswordViewModel)UiViewModel).Control).Password;
        }

        public override void SetTranslation(string iso, DbLang dbLang)
        {
            _DisplayName.SetTranslation(iso, dbLang);
        }

        public override void UiSettingsRestore()
        {
        }

        public override void UiSettingsClear()
        {
        }
    }
}
