/*
 * Lists the files of the history folder as RestoreFile entries when the Loaded event fires, and
 * lets one be chosen. Selecting an entry enables restore. Open loads that file through the
 * SPEButHistory passed in, then either shows it or reports a message. Close returns to the home
 * display of the given SPEUiViewModel.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using static Alvovio.Diag.Framework.Language;
using Alvovio.Diag.Framework.Win;
using System;
using System.Collections.Generic;
using System.IO;

namespace Alvovio.Diag.Ui.Net2
{
    [Localize]
    class SMRUiHistoryViewModel : UserControlViewModel<SMRUiHistory>
    {
        private SPEUiViewModel _SMRUiViewModel;
        private SPEButHistory _SPEButHistory;
        public List<RestoreFile> HistoryList { get; set; }
        private RestoreFile _SelectedItem;
        public RestoreFile SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                // Restore is enabled exactly when an entry is selected; setting null disables it.
                _SelectedItem = value;
                if (_SelectedItem == null)
                {
                    IsRestoreEnabled = false;
                }
                else
                {
                    IsRestoreEnabled = true;
                }
            }
        }
        private bool _IsRestoreEnabled;
        public bool IsRestoreEnabled 
        {
            get { return _IsRestoreEnabled; }
            // The change notice lets the view pick up the new enabled state.
            set { _IsRestoreEnabled = value; OnPropertyChanged("IsRestoreEnabled"); }
        }
        public LtString SelectRestoreSessionStr { get; set; }
        public LtString RestoreStr { get; set; }
        public LtString ExitStr { get; set; }
        internal SMRUiHistoryViewModel(SPEUiViewModel iSMRHomeViewModel, SPEButHistory sPEButHistory)
        {
            SelectRestoreSessionStr = (LtString)"SelectRestoreSession_LT";
            RestoreStr = (LtString)"Restore_LT";
            ExitStr = (LtString)"Exit_LT";
            _SMRUiViewModel = iSMRHomeViewModel;
            _SPEButHistory = sPEButHistory;
            HistoryList = new List<RestoreFile>();

            Loaded += SMRUiHistoryViewModel_Loaded;
        }

        private void SMRUiHistoryViewModel_Loaded(object sender, object eventArgs)
        {
            try
            {
                // Directory.GetFiles returns files only, not subfolders. If the folder cannot be
                // read, the exception is caught and the list keeps whatever was added before it.
                string[] files = Directory.GetFiles(GlobalSmr.GetSpeHistoryFolder());
                foreach(string file in files)
                {
                    HistoryList.Add(new RestoreFile(file));
                }
            }
            catch (Exception)
            { }
            // HistoryList is a plain List with no change events, so this notice is what makes the
            // view show the added entries.
            OnPropertyChanged("HistoryList");
        }

        internal void Close()
        {
            _SMRUiViewModel.DisplayHome();
        }
        internal void Open()
        {
            _SPEButHistory.SmrScan.DeserializePrograms(SelectedItem.FileName);
            // A null SmrProgramList after deserializing is taken as failure to read the chosen
            // file.
            if (_SPEButHistory.SmrScan.SmrProgramList != null)
            {
                _SPEButHistory.DisplaySmr();
            }
            else
            {
                SdMessageBox.Show("Unable to open the restore file.");

            }
        }
    }
}
