/*
 * Home-page button that runs the Power Eraser scan on the shared scan object and routes to
 * whatever comes next. Its checkbox is the scan's rootkit flag itself, and it is enabled only on
 * the Clr runtime. A click runs the scan when IsScanOk allows it. Without the rootkit flag, a
 * scanning dialog runs, followed by a results panel, a repository prompt or a no-results message.
 * With the flag set, the UI exits home at once with a Psd-only result. Its display list is
 * filtered by the button's filters and translated to the current language.
 */
using System;
using System.Windows.Forms;
using Alvovio.Help;
using Alvovio.Help.Globals;
using Alvovio.Diag.Framework;
using static Alvovio.Diag.Framework.Language;
using Alvovio.Diag.Framework.Win.SMR;
using FinalResultType = Alvovio.Diag.Ui.GlobalSmr.FinalResultType;

namespace Alvovio.Diag.Ui.Net2
{
    [Localize]
    public class SPEButScan : SMRHomePageButton
    {
        #region Public
        public override bool HasCheckBox { get { return true; } }

        /// <summary>
        /// Reads and writes go straight to the scan's flag, so the settings page and this checkbox
        /// share one value.
        /// </summary>
        public override bool IsCheckBoxChecked
        {
            get { return this.SmrScan.IsScanRootKit; }
            set { this.SmrScan.IsScanRootKit = value; }
        }

        public override bool IsCheckBoxEnabled
        {
            get { return App.Current.Clr == SymHelpProperties.ClrType.Clr; }
        }

        public override string CheckBoxToolTip
        {
            // A translated explanation appears only while the checkbox is disabled; otherwise no
            // tooltip is given.
            get { return (!this.IsCheckBoxEnabled) ? LtStringEx.Translate("NoRootKitScanInMono_LT", null, null) : null; }
        }

        public override string ImageSource { get { return @"Scan.jpg"; } }
        public override System.Collections.Generic.List<SmrItem> DisplayList { get { return this.CreateDisplayList(); } }
        #endregion Public

        #region Public
        public SPEButScan(ViewModel viewModel, SmrScanSPE _SmrScanSPE) :
            base(viewModel, _SmrScanSPE)
        {
            this.CheckBoxText1 = "SPEChkBox1_LT";
            this.CheckBoxText2 = "SPEChkBox2_LT";
            this.Info = "SPEInfo_LT";
            this.Title = "SPETitle_LT";
            this.SetInitialTranslation();
        }

        public override void Clicked()
        {
            if (this.IsScanOk()) this.SPEScan();
        }

        private void SPEScan()
        {
            // Declared outside the try so the catch can tell whether the scanning dialog was
            // created and close it.
            SMRUiScanningSPEVM smrScanning = null;

            try
            {
                this.CreateSmr();

                //  CheckBox for Root Kit Scanning was not selected, display the scanning window
                if (this.SmrScan.IsScanRootKit == false)
                {
                    smrScanning = new SMRUiScanningSPEVM(this);
                    // Silent mode calls Silent in place of the dialog. Either way, the program
                    // list below is checked only after the call returns.
                    if (App.Current.IsSilentMode)
                        smrScanning.Silent(this, null, true);
                    else
                        smrScanning.ShowDialog();
                    

                    // After the scanning has been finished, check if there are any files that will be removed.
                    if (this.SmrScan.SmrProgramList != null)
                    {
                        // There is at least one file that will be removed
                        // Generate the ScanResults Ui using the list of data files
                        ((SPEUiMainViewModel)this.ViewModel).SPEUiViewModel.DisplayPanel(
                            new SPEViewModel(((SPEUiMainViewModel)this.ViewModel).SPEUiViewModel as SMRUiViewModel, this).Control as SdUserControl, this.CloseButton);
                    }
                    else
                    {
                        // No files were found to remove. Check if the Repdb was available.
                        if (SmrScanBase.IsRepDbAvailable == false)
                        {
                            string str = LtStringEx.Format("SPERepDBNotAvailable_LT", "Alvovio Diagnostic Tool");
                            // Yes opens the settings page and returns at once; without that
                            // return, the Exit call below would also run. No ends in Exit on the
                            // main view model.
                            if (LtMessageBox.Show(str, UiNames.ThisApp, MessageBoxButtons.YesNo) == DialogResult.Yes)
                            {
                                ((SPEUiMainViewModel)this.ViewModel).DisplaySettings();
                                return;
                            }
                            ((SPEUiMainViewModel)this.ViewModel).Exit();
                        }
                        else
                        {
                            // No files were found to remove. 
                            LtMessageBox.Show("NoScanResults_LT");
                        }
                    }

                }
                else
                    //This is for only Psd Scanning for Windows OS. No need for showing the result for.  
                    ((SPEUiMainViewModel)this.ViewModel).SPEUiViewModel.ExitHome(FinalResultType.PsdOnly);
            }
            catch (Exception e)
            {
                e.ReportToAlvovio();
                // The full exception text, including its stack trace, follows a line break inside
                // the localized message.
                string msg = LtStringEx.Format("SpeException_LT", Environment.NewLine + e.ToString());
                LtMessageBox.Show(msg);
                if (smrScanning != null)
                {
                    // Only when the dialog exists is it told the scan ended in an exception and
                    // then closed. An error thrown by CreateSmr therefore shows the message alone.
                    smrScanning.ScanComplete(FinalResultType.Exception, e);
                    smrScanning.Close(this);
                }
            }
        }

        /// <summary>
        /// Close this Button panel diaplayed.
        /// </summary>
        public override void CloseButton()
        {
            // The scan's Smr is disposed only when a scan object exists; the home page is shown in
            // every case.
            if (this.SmrScan != null)
            {
                this.SmrScan.DisposeSmr();
            }
            ((SPEUiMainViewModel)this.ViewModel).SPEUiViewModel.DisplayHome();
        }
        #endregion Public

        #region Private
        /// <summary>
        /// Create a display list for the home page.
        /// Create a list to display in SMR Ui list for the last scan result.
        /// </summary>
        /// <returns></returns>
        private System.Collections.Generic.List<SmrItem> CreateDisplayList()
        {
            System.Collections.Generic.List<SmrItem> smrItemList = new System.Collections.Generic.List<SmrItem>();

            if (this.SmrScan.SmrProgramList != null)
            {
                // One language database is opened for the whole loop and disposed after it. Each
                // kept item's type, status and recommendation text are translated with it to the
                // current language.
                using (DbLang dbLang = App.Current.Sdb.OpenDbLang())
                {
                    foreach (SmrProgram smrProgram in this.SmrScan.SmrProgramList)
                    {
                        // An item is kept only when the filters accept both its type and the
                        // status LpaData reports for its program.
                        if (this.SmrItemFilters.IsSmrProgramDisplayed(smrProgram.Type, 
                            LpaData.GetProgramStatus(smrProgram)))
                        {
                            SpeSmrItem smrItem = new SpeSmrItem(smrProgram);
                            smrItem.Type.SetTranslation(Alvovio.Diag.Framework.App.Current.Iso, dbLang);
                            smrItem.StatusStr.SetTranslation(Alvovio.Diag.Framework.App.Current.Iso, dbLang);
                            smrItem.RecommendStr.SetTranslation(Alvovio.Diag.Framework.App.Current.Iso, dbLang);
                            smrItemList.Add(smrItem);
                        }
                    }
                }

            }
            return smrItemList;
        }
        #endregion Private



    }
}
