/*
 * Main page view model for Power Eraser. It builds one scan object and three home buttons that
 * share it: scan, history and settings, in that order. ButtonList[0] is therefore the scan button,
 * which a silent run clicks. On Load, a pending silent reboot, as requested by the remove flow, is
 * cleared and the scan runs again with rootkit results.
 */
using Alvovio.Diag;
using Alvovio.Diag.Framework;
using static Alvovio.Diag.Framework.Language;
using Alvovio.Diag.Framework.Win.SMR;
using System.Collections.Generic;

namespace Alvovio.Diag.Ui.Net2
{
    [Localize]
    public class SPEUiMainViewModel : SMRUiMainViewModel
    {
        #region Internal
        internal SPEButScan SPEButScan { get; set; }
        internal SPEUiViewModel SPEUiViewModel { get; private set; }
        #endregion Internal

        #region Public
        public SPEUiMainViewModel(SPEUiViewModel sPEUiViewModel)
        {
            Title1 = "SPETitleA1_LT";
            Title2 = "SPETitleA2_LT";
            this.SPEUiViewModel = sPEUiViewModel;

            // The buttons are built right away in the constructor, and the Loaded handler relies
            // on SPEButScan already being set.
            this.SPEMainViewModel_Created(null, null);
            this.Loaded += this.SPEMainViewModel_Loaded;
        }
        #endregion Public

        #region Private
        SmrScanSPE _SmrScanSPE;
        private SPEButSetting SPEButSetting;

        private void SPEMainViewModel_Created(object sender, object eventArgs)
        {
            this._SmrScanSPE = new SmrScanSPE();

            this.ButtonList = new List<SMRHomePageButton>();
            this.ButtonList.Add(this.SPEButScan = new SPEButScan(this, this._SmrScanSPE));

            this.ButtonList.Add(new SPEButHistory(this, this._SmrScanSPE));

            // The settings button receives the scan button assigned two lines above, so it must be
            // built after it.
            this.ButtonList.Add(this.SPEButSetting = new SPEButSetting(this, this._SmrScanSPE, SPEButScan));
        }

        internal void DisplaySettings()
        {
            this.SPEButSetting.Clicked();
        }

        private void SPEMainViewModel_Loaded(object sender, object eventArgs)
        {
            if (AppUi.Current.RebootState == AppUi.RebootType.Silent)
            {
                    AppUi.Current.ClearReboot();
                    // The reboot state is cleared first, then the scan is told to use rootkit
                    // results before its button is clicked.
                    this._SmrScanSPE.SmrSetting.UseRootKitResults = true;
                this.SPEButScan.Clicked();
            }
        }

        public override void Exit()
        {
            this.SPEUiViewModel.Exit();
        }
        #endregion Private




        public override void RunningSilent(object sender, object eventArgs)
        {
            ButtonList[0].Clicked();
            ((ViewModel)this).Close(this);
        }
    }
}
