/*
 * Lists the files in the history folder as RestoreFile entries when the view loads, and lets the
 * user open one. Choosing an entry sets SelectedItem, which enables Restore. Open deserializes the
 * chosen file into the shared GlobalSmr program list and shows it, while Close hands control back
 * to the home view.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

namespace Alvovio.Diag.Ui.Net3
{
    class SMRUiHistoryViewModel : UserControlViewModel<SMRUiHistory>
    {
        public ObservableCollection<RestoreFile> HistoryList { get; set; }

        private ISMRHomeViewModel _ISMRHomeViewModel;
        private SPEButHistory _SPEButHistory;

        internal SMRUiHistoryViewModel(
            ISMRHomeViewModel iSMRHomeViewModel,
            SPEButHistory sPEButHistory)
        {
            _ISMRHomeViewModel = iSMRHomeViewModel;
            _SPEButHistory = sPEButHistory;
            HistoryList = new ObservableCollection<RestoreFile>();

            Loaded += new ViewModelEventHandler(SMRUiHistoryViewModel_Loaded);
        }

        void SMRUiHistoryViewModel_Loaded(object sender, object eventArgs)
        {
            // Any exception is swallowed, such as a missing folder or a file name that RestoreFile
            // cannot split into enough parts. Entries added before the exception stay in the list.
            try
            {
                String[] files = Directory.GetFiles(GlobalSmr.GetSpeHistoryFolder());

                foreach (String fileName in files)
                {
                    HistoryList.Add(new RestoreFile(fileName));
                }
            }
            catch (Exception)
            {
            }

            base.OnPropertyChanged("HistoryList");
        }

        private RestoreFile _SelectedItem;
        public RestoreFile SelectedItem 
        { 
            get
            {
                return _SelectedItem;
            }
            set
            {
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
            set
            {
                _IsRestoreEnabled = value;
                base.OnPropertyChanged("IsRestoreEnabled");
            }
        }
        internal void Close()
        {
            _ISMRHomeViewModel.DisplayHome();
        }

        internal void Open()
        {
            // Expects SelectedItem to be non-null. A null result from DeserializePrograms is
            // treated as failure and shows a message, but the null is still stored in
            // SmrProgramList.
            _SPEButHistory.GlobalSmr.SmrProgramList = _SPEButHistory.GlobalSmr.Smr.DeserializePrograms(SelectedItem.FileName);
            if (_SPEButHistory.GlobalSmr.SmrProgramList != null)
            {
                _SPEButHistory.DisplaySmr();
            }
            else
            {
                MessageBox.Show("Unable to open the restore file.");
            }
        }
    }
}
