/*
 * Adds a scan UI extension whose only behaviour is a translatable display name; its UI creation
 * and its save, clear and restore hooks do nothing.
 */
using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Products
{
    public class ScanTest : ScanUiExt
    {
        LtString _DisplayName;
        public override String DisplayName
        {
            get
            {
                return _DisplayName.Text;
            }
        }
        public ScanTest()
        {
            _DisplayName = new LtString();
        }

        public override void CreateUi()
        {
        }

        public override void UiSettingsSave()
        {
        }

        public override void UiSettingsClear()
        {
        }

        public override void UiSettingsRestore()
        {
        }

        public override void SetTranslation(string iso, Alvovio.Diag.Framework.DbLang dbLang)
        {
            // DisplayName returns the LtString text, so the name changes only when a language code
            // and database are passed through here.
            _DisplayName.SetTranslation(iso, dbLang);
        }
    }
}
