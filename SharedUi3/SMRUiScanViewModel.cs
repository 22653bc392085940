/*
 * Main SPE scan view model for SMRUiScan. It shows SMRHomePageButton.DisplayList once the view is
 * created, reports definition status, rebuilds the list after a filter dialog, copies checked
 * files, and removes checked risks. Removal first marks checked entries Action_Remediated and
 * saves undo info to a timestamped history file. It then re-marks them Action_Remove, hands the
 * full program list to RemovePrograms, enables a reboot and exits home. Close and Exit pass
 * navigation back to the ISMRHomeViewModel given to the constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Framework.Win.SMR;
using System;
using System.Text;
using System.Windows;
using static Alvovio.Diag.Ui.ViewModel;
using Alvovio.Diag.Framework;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    public class SMRUiScanViewModel : UserControlViewModel<SMRUiScan>
    {
        /// <summary>
        /// Home view model that Close, Exit and removal report back to.
        /// </summary>
        private ISMRHomeViewModel _ISMRHomeViewModel;

        #region Properties

        /// <summary>
        /// Gives access to the shared GlobalSmr state: the Smr engine, program list and filters
        /// read by the list, definitions, filter and remove steps.
        /// </summary>
        protected SMRHomePageButton SMRHomePageButton { get; private set; }

        public ObservableCollection<SmrItem> SmrItemList { get; private set; }

        public virtual bool IsDisplayedDefintions { get { return true; } }
        // The view shows the definitions link and Close under the names of the report pages.
        public bool IsVisibleDefinitions { get { return IsDisplayedDefintions; } }
        public bool IsVisibleCancelButton { get { return true; } }
        public virtual bool IsVisibleCopyButton { get { return true; } }
        public virtual string RemoveButtonText { get { return "Remove"; } }
        public virtual bool IsVisibleRemoveButton { get { return true; } }
        
        /// <summary>
        /// Returns true as soon as one item is selected, and false for a null or empty list;
        /// SmrItemCheck raises its change notice.
        /// </summary>
        public bool AreAnyItemsChecked
        {
            get 
            {
                if (SmrItemList != null)
                {
                    foreach (var item in SmrItemList)
                    {
                        if (item.IsSelected)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public bool IsCheckboxDisplayed
        {
            get 
            { 
                return true;
            }
        }

        /// <summary>
        /// NewOnly and Current both show as Current; any status other than Default shows as Not
        /// Current.
        /// </summary>
        public string DefStatus
        {
            get
            {
                switch (SMRHomePageButton.GlobalSmr.Smr.DefStatus)
                {
                    case Smr.DefStatusType.Default:
                        return "Default";

                    case Smr.DefStatusType.NewOnly:
                    case Smr.DefStatusType.Current:
                        return "Current";

                    default:
                        return "Not Current";
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the home view model, SMRHomePageButton and SmrItemList unset.
        /// </summary>
        protected SMRUiScanViewModel()
        {
        }

        public SMRUiScanViewModel(ISMRHomeViewModel iSMRHomeViewModel, SMRHomePageButton sMRHomePageButton)
        {
            _ISMRHomeViewModel = iSMRHomeViewModel;
            SMRHomePageButton = sMRHomePageButton;
            SmrItemList = new ObservableCollection<SmrItem>();
            // The list is filled on Created rather than here, so until the view exists SmrItemList
            // is an empty collection.
            Created += SMRUiScanViewModel_Created;
        }

        private void SMRUiScanViewModel_Created(object sender, object eventArgs)
        {
            DisplayList();
        }

        #endregion

        #region List

        private void DisplayList()
        {
            // The collection is replaced rather than appended to, so the explicit notice is what
            // makes bindings pick up the new instance.
            SmrItemList = new ObservableCollection<SmrItem>(SMRHomePageButton.DisplayList);
            OnPropertyChanged("SmrItemList");
        }

        #endregion

        #region Close

        public void Close()
        {
            _ISMRHomeViewModel.DisplayHome();
        }

        public void Exit(GlobalSmr.FinalResultType finalResult)
        {
            _ISMRHomeViewModel.ExitHome(finalResult);
        }

        #endregion

        #region Definition

        public void DefinitionClick()
        {
            StringBuilder sb = new StringBuilder();
            SmrDefinitions definitions = null;

            try
            {
                definitions = SMRHomePageButton.GlobalSmr.Smr.GetDefinitions("");
                var tempDate = definitions.BuildDate;
                // Writes the build date in short form and the sequence number after an r, so a
                // SequenceNumber of 12 shows as r12, followed by a blank line.
                sb.AppendLine(string.Format("The scan used the {0} r{1} definitions.", definitions.BuildDate.ToShortDateString(), definitions.SequenceNumber.ToString()));
                sb.AppendLine("");
            }
            catch (Exception)
            {
            }
            finally
            {
                // Definitions are disposed even when reading or formatting them throws.
                if (definitions != null)
                {
                    definitions.Dispose();
                }
            }

            // An empty builder means the lookup or formatting failed before anything was appended,
            // for example when definitions came back null.
            if (sb.Length == 0)
            {
                sb.AppendLine("Unable to access definition information.");
            }

            // The status lines are added whether or not the build details could be read.
            switch (SMRHomePageButton.GlobalSmr.Smr.DefStatus)
            {
                case Smr.DefStatusType.Default:
                    sb.AppendLine("These are the default definitions.");
                    break;

                case Smr.DefStatusType.NewOnly:
                case Smr.DefStatusType.Current:
                    sb.AppendLine("These are the current definitions.");
                    break;

                default:
                    sb.AppendLine("These are not the current definitions.");
                    sb.AppendLine("There was an error downloading the latest definitions.");
                    break;
            }

            sb.AppendLine("");
            sb.AppendLine("NOTE: These are not the same as product definitions.");

            MessageBox.Show(sb.ToString(), "Alvovio Power Eraser Definitions");
        }

        #endregion

        #region Filter

        public void FilterClick()
        {
            // The global filters are passed with the score range hidden; the list is rebuilt only
            // when the dialog returns true, so cancel or close leaves it as it is.
            bool? result = new SMRUiFilterViewModel(SMRHomePageButton.GlobalSmr.SmrItemFilters, false).ShowDialog();

            if (result.HasValue && result.Value)
            {
                DisplayList();
            }
        }

        #endregion

        #region Checkbox

        public void AllRiskCheckClicked(bool isChecked)
        {
            // Sets selection on the items currently in SmrItemList only, which is the displayed
            // list.
            foreach (SmrItem item in SmrItemList)
            {
                item.IsSelected = isChecked;
            }
        }

        public void SmrItemCheck()
        {
            OnPropertyChanged("AreAnyItemsChecked");
        }

        #endregion

        #region Copy

        /// <summary>
        /// Same copy rules as the base view model. It also reports how many items were copied.
        /// </summary>
        public void ButtonCopy()
        {
            string copyToFolder = SdFolderBrowserDialog.ShowDialog("Select the folder the files will be copied to...", null);

            // Nothing is copied unless a folder was chosen and the directory exists or could be
            // created.
            if (!string.IsNullOrEmpty(copyToFolder)
                && SdPath.CreateDirPath(copyToFolder))
            {
                int cnt = 0;

                foreach (SmrItem item in SmrItemList)
                {
                    // Already-copied and non-copyable items are skipped even when checked. A copy
                    // that throws, for example because File.Copy won't overwrite an existing name,
                    // is skipped and not counted.
                    if (item.IsSelected && !item.IsCopied && item.CanCopy)
                    {
                        try
                        {
                            File.Copy(item.FilePath, Path.Combine(copyToFolder, item.Name));
                            cnt++;
                        }
                        catch
                        {
                        }
                    }
                }

                // The count is handed to PingCopy as an SPE copy, including 0 when nothing was
                // copied.
                new PingCopy(PingCopy.CopyType.Spe, cnt);
            }
        }

        private bool CanCopy(Framework.Smr.ProgramType programType)
        {
            // The unknown types share one value, so they are tested together.
            if (programType == Framework.Smr.ProgramType.Unknown_Detection
                || programType == Framework.Smr.ProgramType.Unknown_File
                || programType == Framework.Smr.ProgramType.Unknown)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Remove

        public virtual void ButtonRemove()
        {
            // Nothing changes unless the user answers Yes.
            if (MessageBox.Show("A system reboot is required to remove a risk." + Environment.NewLine + "Do you want to remove the checked risks and then reboot?",
                "Remove Risks",
                MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // SaveHistory must run first: it marks the checked entries Action_Remediated and
                // writes undo info before the loop below re-marks them Action_Remove.
                SaveHistory();

                foreach (SmrItem item in SmrItemList)
                {
                    if (item.IsSelected)
                    {
                        (item as SpeSmrItem).SmrProgram.Action = SmrAction.Action_Remove;
                    }
                }

                // The full program list goes in, carrying the Action_Remove marks just set on the
                // checked entries.
                SMRHomePageButton.GlobalSmr.Smr.RemovePrograms(SMRHomePageButton.GlobalSmr.SmrProgramList);
                AppUi.Current.EnableReboot(AppUi.RebootType.SPE, false);
                // The SPE reboot is enabled before leaving home with the Rebooting result.
                _ISMRHomeViewModel.ExitHome(GlobalSmr.FinalResultType.Rebooting);
            }
        }

        private void SaveHistory()
        {
            int saveCnt = 0;

            foreach (SmrItem item in SmrItemList)
            {
                if (item.IsSelected)
                {
                    (item as SpeSmrItem).SmrProgram.Action = SmrAction.Action_Remediated;
                    saveCnt++;
                }
            }

            // Undo info is written from the full program list while the checked entries carry the
            // Remediated mark; saveCnt goes into the file name.
            SMRHomePageButton.GlobalSmr.Smr.SaveUndoInfo(SMRHomePageButton.GlobalSmr.SmrProgramList, GetHistoryFile(saveCnt));
        }

        private string GetHistoryFile(int saveCnt)
        {
            String wkFolder = GlobalSmr.GetSpeHistoryFolder();

            if (SdPath.CreateDirPath(wkFolder))
            {
                DateTime rightNow = DateTime.Now;

                // Slashes, colons and spaces in the locale's short date and time become
                // underscores, and saveCnt follows the r, so 3 saved items end the name in
                // _r3.dat.
                return Path.Combine(wkFolder,
                                    string.Format("remediate_{0}_{1}_r{2}.dat",
                                                    ConvertTimeStr(rightNow.ToShortDateString()),
                                                    ConvertTimeStr(rightNow.ToShortTimeString()),
                                                    saveCnt));
            }
            else
            {
                MessageBox.Show("Unable to create directory: " + wkFolder);
                return string.Empty;
            }
        }

        /// <summary>
        /// Only '/', ':' and ' ' are replaced; any other separator a culture uses, such as '.',
        /// passes through unchanged.
        /// </summary>
        private string ConvertTimeStr(string str)
        {
            StringBuilder tempStr = new StringBuilder(str);
            tempStr.Replace('/', '_');
            tempStr.Replace(':', '_');
            tempStr.Replace(' ', '_');
            return tempStr.ToString();
        }

        #endregion
    }
}
