/*
 * Plugs the advanced debug screen into the scan UI and moves one EpDebugModel between the live
 * view and a saved copy. CreateUi must run before the settings methods: it creates the
 * EpDebugUiExt, names AdvDebugViewModel as its view model type and adds this extension to the
 * application's list. Save hands the displayed model to the extension, and Clear drops it. Restore
 * either reads fresh settings or shows a clone of the saved model.
 */
using System.Windows;
using System.Windows.Controls;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Ui.Net3;

namespace Alvovio.Diag.Products
{
    public class EPWizProd : ScanUiExt
    {
        /// <summary>
        /// The model instance currently shown in the view; UiSettingsSave stores this same
        /// reference in the debug extension.
        /// </summary>
        EpDebugModel _EpDebugModelDisplayed;
        public override void CreateUi()
        {
            DebugUiExt = new EpDebugUiExt();
            DebugUiExt.UiViewModelType = typeof(AdvDebugViewModel);
            AppUi.Current.ScanUiExtList.Add(this);
        }

        public override void UiSettingsClear()
        {
            (DebugUiExt as EpDebugUiExt).EpDebugModel = null;
        }

        public override void UiSettingsSave()
        {
            (DebugUiExt as EpDebugUiExt).EpDebugModel = this._EpDebugModelDisplayed;
        }

        public override void UiSettingsRestore()
        {
            if ((DebugUiExt as EpDebugUiExt).EpDebugModel == null)
            {
                // Nothing is saved yet, so the displayed model comes from Read on the view model's
                // current model; unlike the else branch, the view model's EpDebugModel is not
                // reassigned here.
                _EpDebugModelDisplayed = (UiViewModel as AdvDebugViewModel).EpDebugModel.Read();
            }
            else
            {
                // Shows a Clone of the saved model, not the saved reference, then assigns it to
                // the view model, whose setter rebuilds the SNAC list and raises change notices.
                _EpDebugModelDisplayed = (DebugUiExt as EpDebugUiExt).EpDebugModel.Clone();
                (UiViewModel as AdvDebugViewModel).EpDebugModel = _EpDebugModelDisplayed;
            }
        }
        
        public override void SetTranslation(string iso, Alvovio.Diag.Framework.DbLang dbLang)
        {
        }
    }
}
