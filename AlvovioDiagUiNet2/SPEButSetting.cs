/*
 * Home-page button that opens the Power Eraser settings panel for the shared scan. It keeps the
 * scan button so the settings view model can write the rootkit flag to that button's scan and
 * refresh its checkbox.
 */
using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net2
{
    public class SPEButSetting : SMRHomePageButton
    {
        internal SPEButScan SPEButScan { get; private set; }

        #region Public
        public override bool HasCheckBox { get { return false; } }
        public override bool IsCheckBoxChecked { get; set; }
        public override string ImageSource { get { return @"Setting.jpg"; } }
        #endregion Public

        #region Public
        public SPEButSetting(ViewModel viewModel, SmrScanSPE smrScanSPE, SPEButScan sPEButScan) :
            base(viewModel, smrScanSPE)
        {
            // SPEUiMainViewModel passes the scan button built on the same shared scan object.
            this.SPEButScan = sPEButScan;
            this.CheckBoxText1 = string.Empty;
            this.CheckBoxText2 = string.Empty;
            this.Info = "SPESettingInfo_LT";
            this.Title = "SPESettingTitle_LT";
            this.SetInitialTranslation();
        }

        public override void Clicked()
        {
            ((SPEUiMainViewModel)this.ViewModel).SPEUiViewModel.DisplayPanel(
                new SPESettingsViewModel(this).Control as SdUserControl, this.CloseButton);
        }

        /// <summary>
        /// Unlike the scan and history buttons, closing settings only returns home and does not
        /// dispose the scan's Smr.
        /// </summary>
        public override void CloseButton()
        {
            ((SPEUiMainViewModel)this.ViewModel).SPEUiViewModel.DisplayHome();
        }

        private void CancelButton(object sender, EventArgs e)
        {
            this.CloseButton();
        }
        #endregion Public
    }
}
