/*
 * Shows a grid of scan findings and acts on the selected rows. Built without arguments, it lists
 * rows read from the database, uses its own filters and hides the Remove button. Built from a
 * home-page button, it takes that button's display list and shares its filters. The checkboxes
 * decide which buttons are enabled, and Copy copies the listed items to a chosen folder. Remove
 * sorts the selections into protected and not protected, asks for confirmation, saves undo
 * history, removes programs and requests a silent reboot.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;

using Alvovio.Diag.Framework;
using static Alvovio.Diag.Framework.Language;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;
using Alvovio.Diag;
using Alvovio.Diag.Framework.Win.SMR;
using FinalResultType = Alvovio.Diag.Ui.GlobalSmr.FinalResultType;

namespace Alvovio.Diag.Ui.Net2
{
    [Localize]
    public class SPEViewModel : UserControlViewModel<SPE>
    {
        public SMRUiViewModel SMRHomeViewModel { get; set; }
        public SMRHomePageButton SMRHomePageButton { get; private set; }

        [Localize]
        public List<SmrItem> SmrItemList { get { return this._SmrItemList; } }
        private List<SmrItem> _SmrItemList;

        /// <summary>
        /// True for the database list and false for the home-page list; DisplayList and
        /// FilterClicked branch on it.
        /// </summary>
        public bool MenuButtonDisplay = false;

        protected SmrItemFilters SmrItemFilters { get; set; }

        public SPEViewModel()
            : base()
        {
            // The sub-command handler attached below is empty, so the menu button adds no action
            // of its own.
            MenuButton button = new MenuButton(this, 4, AppUi.Button.SMRControl, 
                "SPE", "Alvovio.Diag.Ui.Net2.Images.Reports_reflective_24.png", 
                "Alvovio.Diag.Ui.Net2.Images.Reports_reflective_24_gray.png");
            button.SubCommand += this.SubCommand;

            SmrItemFilters = new SmrItemFilters();
            // This path owns a new filter object with its own counts; the home-page path takes the
            // button's filters instead.
            SmrItemFilters.SetMinMax();
            MenuButtonDisplay = true;
            DisplayList(true);
            SmrItemCheck();
            // The rows read from the database have no scan behind them to remove their files.
            (Control as SPE).RemoveButton.Visible = false;
        }

        public SPEViewModel(SMRUiViewModel iSMRHomeViewModel, SMRHomePageButton sMRHomePageButton)
            : base()
        {
            SMRHomeViewModel = iSMRHomeViewModel;
            this.SMRHomePageButton = sMRHomePageButton;

            //This collects the SMR dll version
            GetSmrVersion.CollectSmrDllVersion();
            // SmrItemFilters stays unset until DisplayList copies the button's filters in.
            MenuButtonDisplay = false;
            DisplayList(true);
        }
        
        private void SubCommand(object sender, MenuButtonArgs e)
        {
        }

        
        //This called when the Button Menu is displayed
        public List<SmrItem> CreateDbDisplayList()
        {
            _SmrItemList = new List<SmrItem>();
            // Counts are reset and then recounted for every row, shown or not, so the totals cover
            // hidden rows too.
            SmrItemFilters.ResetFilterCounts();

            SmrScanBase.ClearDuplicateSPEDataOnDisplay();
            using (Db dbSmr = App.Current.Sdb.OpenDb())
            {
                // Rows come back sorted, and one database connection is held for the whole loop
                // and closed after it.
                foreach (SmrFile smrFile in SmrFile.LookupListSorted(dbSmr))
                {
                    SmrItemFilters.AddFilterCounts(smrFile.SmrType, smrFile.Status);

                    if (SmrItemFilters.IsSmrProgramDisplayed(smrFile.SmrType, smrFile.Status))
                    {
                        _SmrItemList.Add(new SpeDbSmrItem(smrFile));
                    }
                }
            }

            return this._SmrItemList;
        }

        //This called when the SPE is displayed from the home page
        public List<SmrItem> CreateHomePageDisplayList()
        {
            // For the scan and history buttons, DisplayList builds a new list on each read. The
            // filters object is shared with the button, not copied, so filter changes made here
            // apply to the button too.
            this._SmrItemList = this.SMRHomePageButton.DisplayList;
            this.SmrItemFilters = this.SMRHomePageButton.SmrItemFilters;
            return this._SmrItemList;
        }

        public void DisplayList(bool isLoadedEvent)
        {
            // On a load event an existing list is kept; passing false, as FilterClicked does,
            // always rebuilds it.
            if (isLoadedEvent && this.SmrItemList != null) return;

            if (!this.MenuButtonDisplay) { CreateHomePageDisplayList(); return; }
            CreateDbDisplayList();
        }

        public void FilterClicked()
        {
            // The two branches differ only in which filters the dialog edits; Cancel leaves the
            // list as it is.
            if (this.MenuButtonDisplay)
            {
                //Display the filter The MenuButtonDisplay use its own filter.
                SMRUiFilterViewModel smrUiFilterViewModel = new SMRUiFilterViewModel(this.SmrItemFilters, false);
                if (smrUiFilterViewModel.ShowDialog() == DialogResult.OK)
                {
                    this.DisplayList(false);
                    SmrItemCheck();
                    (Control as SPE).RefreshGrid();
                }
            }
            else
            {
                //Display the filter The HomePage use the shared filter.
                SMRUiFilterViewModel smrUiFilterViewModel = new SMRUiFilterViewModel(this.SMRHomePageButton.SmrItemFilters, false);
                if (smrUiFilterViewModel.ShowDialog() == DialogResult.OK)
                {
                    this.DisplayList(false);
                    SmrItemCheck();
                    (Control as SPE).RefreshGrid();
                }
            }
        }


        public void SmrItemCheck_Clicked(int index, bool NewValue)
        {
            // An index of -1 applies the new value to every row; any other index must be a valid
            // row.
            if (index == -1)
            {
                // Reset all checkboxes to the NewValue 
                foreach (SmrItem smrItem in SmrItemList)
                {
                    smrItem.IsSelected = NewValue;
                }
            }
            else
            {
                //Only one check box is selected or de-selected
                SmrItem smrItem = SmrItemList[index];
                smrItem.IsSelected = NewValue;
            }
            SmrItemCheck();
        }

        private void SmrItemCheck()
        {
            // Buttons on the page are enabled only while at least one row is checked.
            bool IsEnabled = this.AreAnyItemsChecked;
            (this.Control as SPE).EnableButtons(IsEnabled);
        }

        public bool AreAnyItemsChecked
        {
            get
            {
                // A null list counts as nothing checked.
                if (this.SmrItemList != null)
                {
                    foreach (SmrItem item in this.SmrItemList)
                    {
                        if (item.IsSelected) return true;
                    }
                }
                return false;
            }
        }

        

        public void DisplaySmrItemInfo(int index)
        {
            SmrItem smrItem = this.SmrItemList[index];
            SMRUiScanInfoViewModel smrUiScanInfoViewModel = new SMRUiScanInfoViewModel(smrItem, true);
            smrUiScanInfoViewModel.ShowDialog();
        }

        public void ButtonCopy()
        {
            // Get FolderBrowserDialog Control to get new Save to File Directory
            string folder = SdFolderBrowserDialog.ShowDialog("Select the folder the files will be copied to...");

            // If folder is an empty string then the user has selected Cancel and no directory selected.
            if (!String.IsNullOrEmpty(folder))
            {
                // Copy runs only when the folder exists or could be created; the whole list is
                // handed over together with the copy type.
                if (SdPath.CreateDirPath(folder) == true)
                {
                    new CopyFiles().CopyItems(folder, this.SmrItemList, UiActionCopy.CopyType.FolderCopy);
                }
            }
        }

        public virtual void ButtonRemove()
        {
            // The two flags record whether the selection holds protected rows, other rows, or
            // both. Protected names are joined with commas for the message.
            bool IsProtected = false;
            bool IsNotProtected = false;
            StringBuilder names = new StringBuilder();
            foreach (SmrItem item in this.SmrItemList)
            {
                if (item.IsSelected)
                {
                    // The as casts assume every item is a SpeSmrItem; the list read from the
                    // database, of SpeDbSmrItem rows, has no Remove button.
                    if ((item as SpeSmrItem).SmrProgram.Disposition == ProgramDisposition.ProtectedWindows ||
                        (item as SpeSmrItem).SmrProgram.Disposition == ProgramDisposition.WindowsAmbiguous)
                    {
                        // Both the ProtectedWindows and WindowsAmbiguous dispositions land here.
                        IsProtected = true;
                        names.AppendDelimited(item.Name, ", ");
                    }
                    else
                    {
                        IsNotProtected = true;
                        (item as SpeSmrItem).SmrProgram.Action = SmrAction.Repair;
                    }
                }
            }

            // For example, two protected rows and no others give the first message and stop. One
            // of each gives the Yes/No prompt, where No stops. With nothing selected, both flags
            // stay false and the flow reaches the reboot prompt directly, although the buttons are
            // disabled in that state.
            if (IsProtected && !IsNotProtected)
            {
                SdMessageBox.Show("All of the files you selected cannot be repaired because they are protected Microsoft Windows operating system files:" +
                    Environment.NewLine + Environment.NewLine + names.ToString() +
                    Environment.NewLine + Environment.NewLine + "To replace a protected Windows operating system file contact Microsoft support.");
                return;
            }
            else if (IsProtected)
            {
                if (IsNotProtected)
                {
                    //At least one file selected can not be removed.
                    if (SdMessageBox.Show("Some of the files you selected cannot be repaired because they are protected Microsoft Windows operating system files:" +
                        Environment.NewLine + Environment.NewLine + names.ToString() +
                        Environment.NewLine + Environment.NewLine + "To replace a protected Windows operating system file contact Microsoft support." +
                        Environment.NewLine + Environment.NewLine + "Do you want to continue and remove the remaining files you selected?",
                        "Remove Risks", MessageBoxButtons.YesNo) == DialogResult.No)
                        return;
                }
            }

            // Nothing is saved or removed unless this answer is Yes.
            DialogResult ok = SdMessageBox.Show("A system reboot is required to remove a risk." +
                                            Environment.NewLine + "Do you want to remove the checked risks and then reboot?",
                                            "Remove Risks", MessageBoxButtons.YesNo);
            if (ok == DialogResult.Yes)
            {
                // Undo info is written before the removal runs. Both calls get the scan's full
                // program list, which carries the actions set above.
                this.SaveHistory();
                //Remove the file
                this.SMRHomePageButton.SmrScan.Smr.RemovePrograms(this.SMRHomePageButton.SmrScan.SmrProgramList);
                //Reboot 
                AppUi.Current.EnableReboot(AppUi.RebootType.Silent, false);
                // A silent reboot is requested before leaving home; SPEUiMainViewModel checks for
                // that state on its next load and runs the scan again.
                this.SMRHomeViewModel.ExitHome(FinalResultType.Reboot);
            }
        }

        /// <summary>
        /// Selected items that are not protected are re-marked Remove, overwriting the Repair action
        /// set in ButtonRemove, before undo info is saved.
        /// </summary>
        private void SaveHistory()
        {
            // Counts the selected rows that are not protected; the count ends up in the history
            // file name.
            int SaveCnt = 0;
            foreach (SmrItem item in this.SmrItemList)
            {
                if (item.IsSelected &&
                    (item as SpeSmrItem).SmrProgram.Disposition != ProgramDisposition.ProtectedWindows &&
                    (item as SpeSmrItem).SmrProgram.Disposition != ProgramDisposition.WindowsAmbiguous)
                {
                    (item as SpeSmrItem).SmrProgram.Action = SmrAction.Remove;
                    ++SaveCnt;
                }
            }

            // If the history folder cannot be created, the file name passed here is empty.
            this.SMRHomePageButton.SmrScan.Smr.SaveUndoInfo(this.SMRHomePageButton.SmrScan.SmrProgramList,
                this.GetHistoryFile(SaveCnt));
        }

        private string GetHistoryFile(int saveCnt)
        {
            string folder = GlobalSmr.GetSpeHistoryFolder();
            if (SdPath.CreateDirPath(folder) == true)
            {
                DateTime now = DateTime.Now;
                // For example, with saveCnt 3 and a short time of "10:05 AM", the time part
                // becomes 10_05_AM and the name ends in _10_05_AM_r3.dat. The date part is
                // converted the same way from the current culture's short format.
                return Path.Combine(folder, String.Format("remediate_{0}_{1}_r{2}.dat",
                    this.ConvertTimeStr(now.ToShortDateString()),
                    this.ConvertTimeStr(now.ToShortTimeString()), saveCnt));
            }
            // The message is shown and an empty string is returned, which SaveHistory passes on
            // unchanged.
            SdMessageBox.Show("Unable to create directory: " + folder);
            return String.Empty;
        }

        private string ConvertTimeStr(string str)
        {
            StringBuilder newStr = new StringBuilder(str);
            // Only slashes, colons and spaces become underscores; any other separator a culture
            // uses stays in the name.
            newStr.Replace('/', '_');
            newStr.Replace(':', '_');
            newStr.Replace(' ', '_');
            return newStr.ToString();
        }
    }
}
