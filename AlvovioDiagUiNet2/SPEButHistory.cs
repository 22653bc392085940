/*
 * Home-page button that opens the removal history of the shared scan object. A click prepares the
 * scan's Smr and shows a history panel. That panel can call DisplaySmr to switch to a recover
 * panel. Both panels close through CloseButton, which disposes the Smr and returns home. Its
 * display list wraps every program the scan holds, with no filtering or translation.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using Alvovio.Help;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win.SMR;

namespace Alvovio.Diag.Ui.Net2
{
    public class SPEButHistory : SMRHomePageButton
    {
        #region Public 
        public override bool HasCheckBox { get { return false; } }
        public override bool IsCheckBoxChecked { get; set; }
        public override string ImageSource { get { return @"History.jpg"; } }
        /// <summary>
        /// Rebuilt on every read, so each access gives a new list built from the scan's current
        /// programs.
        /// </summary>
        public override List<SmrItem> DisplayList { get { return this.CreateDisplayList(); } }
        #endregion Public

        #region Private
        private SMRUiHistoryViewModel _SMRUiHistoryViewModel;
        #endregion Private

        #region Public
        public SPEButHistory(ViewModel viewModel, SmrScanSPE smrScanSPE) :
            base(viewModel, smrScanSPE)
        {
            this.CheckBoxText1 = string.Empty;
            this.CheckBoxText2 = string.Empty;
            this.Info = "LPAHistoryInfo_LT";
            this.Title = "LPAHistoryTitle_LT";
            this.SetInitialTranslation();
        }

        public override void Clicked()
        {
            this.CreateSmr();

            // CloseButton is passed as the panel's close action, so closing the history disposes
            // the Smr that CreateSmr prepared just above.
            this._SMRUiHistoryViewModel = new SMRUiHistoryViewModel(((SPEUiMainViewModel)this.ViewModel).SPEUiViewModel, this);
            ((SPEUiMainViewModel)this.ViewModel).SPEUiViewModel.DisplayPanel(this._SMRUiHistoryViewModel.Control as SdUserControl, this.CloseButton);
        }

        public override void CloseButton()
        {
            if (this.SmrScan != null)
            {
                this.SmrScan.DisposeSmr();
            }
            ((SPEUiMainViewModel)this.ViewModel).SPEUiViewModel.DisplayHome();
        }
        #endregion Public

        #region Internal
        /// <summary>
        /// Shows the removal read back from the history, to restore files of it.
        /// </summary>
        internal void DisplaySmr()
        {
            ((SPEUiMainViewModel)this.ViewModel).SPEUiViewModel.DisplayPanel(
                new SMRUiRecoverViewModel(((SPEUiMainViewModel)this.ViewModel).SPEUiViewModel, this).Control as SdUserControl, this.CloseButton);
        }
        #endregion Internal

        #region Private
        /// <summary>
        /// Create a display list for the home page.
        /// Create a list to display in SMR Ui list for the last scan result.
        /// </summary>
        /// <returns></returns>
        private List<SmrItem> CreateDisplayList()
        {
            List<SmrItem> smrItemList = new List<SmrItem>();

            // A null program list gives an empty list rather than null. Unlike the scan button, no
            // filter is applied, so every program is listed, and locating is turned off for each
            // item.
            if (this.SmrScan.SmrProgramList != null)
            {
                foreach (SmrProgram smrProgram in this.SmrScan.SmrProgramList)
                {
                    SpeSmrItem smrItem = new SpeSmrItem(smrProgram);
                    smrItem.SetCanLocate(false);
                    smrItemList.Add(smrItem);
                }
            }
            return smrItemList;
        }
        #endregion Private
    }
}
