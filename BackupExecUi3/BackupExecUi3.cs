using System.Windows.Controls;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using Alvovio.Diag.Ui;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using Alvovio.Diag.Tables;
using System.Windows.Markup;
using Alvovio.Diag.Ui.Net3;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// BackupExec adapter
    /// </summary>
    public class BackupExecUi3 : Alvovio.Diag.Ui.ScanUiExt
    {
        private LtString _DisplayName;
        public override string DisplayName
        {
            get { return _DisplayName.Text; }
        }

        /// <summary>
        /// The display name is held as an LtString so SetTranslation can swap its text later;
        /// DisplayName always reads the current translation.
        /// </summary>
        public BackupExecUi3()
        {
            _DisplayName = new LtString("Backup Exec - Additional Logs to Gather.");
        }

        /// <summary>
        /// Create the GUI.
        /// </summary>
        public override void CreateUi()
        {
            // The view model owns the new view; its options are only built when the view raises
            // Loaded, so OptionList is empty until then.
            UiViewModel = new GatherLogsDlgViewModel(new GatherLogsDlgUi3());
            // Registering with the scan UI list is what makes this screen take part in the save
            // and translate calls below.
            AppUi.Current.ScanUiExtList.Add(this);
        }

        /// <summary>
        /// Clear all the GUI settings.
        /// </summary>
        public override void UiSettingsClear()
        {
            // no GUI settings.
        }

        /// <summary>
        /// Save all the GUI settings.
        /// </summary>
        public override void UiSettingsSave()
        {
            (UiViewModel as GatherLogsDlgViewModel).Save();
        }

        /// <summary>
        /// Restore the GUI settings that were previously saved.
        /// </summary>
        public override void UiSettingsRestore()
        {
            // no GUI settings.
        }

        /// <summary>
        /// Translate all text.
        /// </summary>
        /// <param name="iso">ISO code.</param>
        /// <param name="dbLang">Database language ID.</param>
        public override void SetTranslation(string iso, DbLang dbLang)
        {
            // Only the display name is translated; option labels and warning texts stay as
            // written.
            _DisplayName.SetTranslation(iso, dbLang);
        }
    }
}
