/*
 * Holds the settings page's working copy of the rootkit flag. OK writes the copy and the proxy
 * control's settings back to the scan, refreshes the scan button's checkbox and returns home.
 * Cancel just returns home, discarding the copy.
 */
using System.Windows.Forms;

using Alvovio.Diag;
using Alvovio.Diag.Framework;
using static Alvovio.Diag.Framework.Language;

namespace Alvovio.Diag.Ui.Net2
{
    [Localize]
    class SPESettingsViewModel : UserControlViewModel<SPESettings>
    {
        public SmrScan SmrScan { get { return this._SPEButSetting.SPEButScan.SmrScan; } }
        SPEButSetting _SPEButSetting;

        private bool _IsScanRootKit;
        public bool IsScanRootKit
        {
            get { return this._IsScanRootKit; }
            // Raises the change notice so the bound checkbox on the page follows the value.
            set { this._IsScanRootKit = value; this.OnPropertyChanged("IsScanRootKit"); }
        }

        internal SPESettingsViewModel(SPEButSetting sPEButSetting)
        {
            this._SPEButSetting = sPEButSetting;
            this.IsScanRootKit = this._SPEButSetting.SmrScan.IsScanRootKit;
        }

        internal void ClickOk()
        {
            this._SPEButSetting.SPEButScan.SmrScan.IsScanRootKit = IsScanRootKit;

            // Called after the flag is written, so the home-page checkbox reads the new value.
            _SPEButSetting.SPEButScan.OnCheckBoxUpdated();


            (Control as SPESettings).smrUiProxy1.GetSMRSettings(this._SPEButSetting.SmrScan.SmrSetting);
            
            this._SPEButSetting.CloseButton();
        }

        internal void ClickCancel()
        {
            this._SPEButSetting.CloseButton();
        }
    }


}
