/*
 * Holds an editable copy of the rootkit option for the settings view and applies it when OK is
 * clicked.
 */
using System.Windows;

namespace Alvovio.Diag.Ui.Net3
{
    class SPESettingsViewModel : UserControlViewModel<SPESettings>
    {
        private SPEButSetting _SPEButSetting;
        private bool _IsScanRootKit;

        public bool IsScanRootKit
        {
            get
            {
                return (_IsScanRootKit);
            }

            set
            {
                _IsScanRootKit = value;
                OnPropertyChanged("IsScanRootKit");
            }
        }

        internal SPESettingsViewModel(SPEButSetting sPEButSetting)
        {
            _SPEButSetting = sPEButSetting;
            // The value is copied in here, so edits reach GlobalSmr only when ClickOk runs.
            this.IsScanRootKit = _SPEButSetting.GlobalSmr.IsScanRootKit;
        }

        internal void ClickOk()
        {
            _SPEButSetting.SPEButScan.GlobalSmr.IsScanRootKit = this.IsScanRootKit;
            // The scan button is notified after the write so its check box shows the new value.
            // The proxy settings are then applied and the panel closes back to home.
            _SPEButSetting.SPEButScan.OnCheckBoxUpdated();

            ((this.Control as SPESettings).ProxyUi.DataContext as SMRUiProxyViewModel).OkButton(_SPEButSetting.GlobalSmr.SmrSetting);
            _SPEButSetting.CloseButton();
        }
    }
}
