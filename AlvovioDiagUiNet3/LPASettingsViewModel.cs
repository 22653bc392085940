/*
 * Backs the load-point settings control with three category flags, which read and write through a
 * cloned LpSettings, and an editable list of extra files and directories to scan. Setting a
 * category flag re-raises IsOkEnabled, so OK is disabled while no category is selected. Entries
 * are added through an AddFileViewModel dialog. RemoveSelected takes the ListBox selection and
 * drops matching entries from both the displayed list and the settings' ScanMoreList. OK and
 * Cancel only raise events, and the owner decides what to do with LpSettings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;

namespace Alvovio.Diag.Ui.Net3
{
    public class LPASettingsViewModel : UserControlViewModel<LPASettings>
    {
        public LpSettings LpSettings { get; private set; }
        public ObservableCollection<ScanMore> AdditionalList { get; set; }
        public event EventHandler ClickedOk;
        public event EventHandler ClickedCancel;

        public bool IsScanLP
        {
            get { return LpSettings.ScanLP.IsSelected; }
            set
            {
                LpSettings.ScanLP.IsSelected = value;
                base.OnPropertyChanged("IsOkEnabled");
            }
        }

        public bool IsScanProgramFiles
        {
            get { return LpSettings.ScanProgramFiles.IsSelected; }
            set
            {
                LpSettings.ScanProgramFiles.IsSelected = value;
                base.OnPropertyChanged("IsOkEnabled");
            }
        }

        private bool _IsRemoveButtonEnabled;
        public bool IsRemoveButtonEnabled
        {
            get { return _IsRemoveButtonEnabled; }
            set 
            {
                _IsRemoveButtonEnabled = value;
                base.OnPropertyChanged("IsRemoveButtonEnabled");
            }
        }

        public bool IsScanOthers
        {
            get { return LpSettings.ScanAdditional.IsSelected; }
            set
            {
                LpSettings.ScanAdditional.IsSelected = value;
                base.OnPropertyChanged("IsScanOthers");
                base.OnPropertyChanged("IsOkEnabled");
            }
        }

        public bool IsOkEnabled
        {
            get
            {
                //To disable Ok button when there are no categories selected.
                if (LpSettings.ScanAdditional.IsSelected == false &&
                    LpSettings.ScanLP.IsSelected == false &&
                    LpSettings.ScanProgramFiles.IsSelected == false)
                {
                    return false;
                }

                return true;
            }
        }

        public LPASettingsViewModel(LpSettings lPASettingsModel)
        {
            // Edits go to the clone, not to the caller's lPASettingsModel. AdditionalList is a
            // copy of the clone's ScanMoreList, so from here on the two are separate lists:
            // AddFile and AddDirectory add only to AdditionalList, while RemoveSelected removes
            // from both.
            LpSettings = lPASettingsModel.Clone();
            AdditionalList = new ObservableCollection<ScanMore>(LpSettings.ScanMoreList);
        }

        internal void AddFile()
        {
            // False here pairs with ScanMoreType.File, and true in AddDirectory pairs with
            // ScanMoreType.Dir. Only a ShowDialog result of true adds an entry, so false or null
            // leaves the list unchanged.
            AddFileViewModel addFileWnd = new AddFileViewModel(false);

            if (addFileWnd.ShowDialog() == true)
            {
                AdditionalList.Add(new ScanMore(ScanMore.ScanMoreType.File, addFileWnd.Destination));
                base.OnPropertyChanged("AdditionalList");
            }
        }

        internal void AddDirectory()
        {
            AddFileViewModel addFileWnd = new AddFileViewModel(true);

            if (addFileWnd.ShowDialog() == true)
            {
                AdditionalList.Add(new ScanMore(ScanMore.ScanMoreType.Dir, addFileWnd.Destination));
                base.OnPropertyChanged("AdditionalList");
            }
        }

        internal void OnClickedOk()
        {
            if (ClickedOk != null)
            {
                ClickedOk(this, null);
            }
        }

        internal void OnClickedCancel()
        {
            if (ClickedCancel != null)
            {
                ClickedCancel(this, null);
            }
        }

        internal void RemoveSelected()
        {
            int index;
            // Collects the AdditionalList indexes of the selected items, keyed by index so that
            // they come out sorted ascending.
            SortedList list = new SortedList();

            foreach (ScanMore scan in ((Control as LPASettings).AdditionalListBox.SelectedItems))
            {
                // Matching is by Path; entries already collected are skipped so that each
                // selected duplicate resolves to its own index.
                index = FindSelected(scan, AdditionalList, list);

                if (index != -1)
                {
                    list.Add(index, index);
                }

                // ScanMoreList is not being iterated, so its first Path match is removed at once.
                index = FindSelected(scan, LpSettings.ScanMoreList);

                if (index != -1)
                {
                    LpSettings.ScanMoreList.RemoveAt(index);
                }
            }

            if (list.Count > 0)
            {
                // Removes from the highest index down so that earlier indexes stay valid; with
                // indexes 1 and 3, removing 1 first would shift the item at 3 to 2. Removal waits
                // until after the loop so that FindSelected sees unchanged positions.
                for (int i = list.Count - 1; i > -1; i--)
                {
                    AdditionalList.RemoveAt((int)list.GetByIndex(i));
                }

                base.OnPropertyChanged("AdditionalList");
            }
        }

        /// <summary>
        /// A linear scan that returns the index of the first entry whose Path equals scan.Path
        /// (ordinal, case-sensitive) and whose index is not a key in skip, or -1 if there is none.
        /// </summary>
        private int FindSelected(ScanMore scan, IList<ScanMore> list, SortedList skip = null)
        {
            int index = 0;
            foreach (ScanMore listScan in list)
            {
                if (scan.Path.Equals(listScan.Path) && (skip == null || !skip.ContainsKey(index)))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        internal void AdditionalListBox_SelectionChanged()
        {
            IsRemoveButtonEnabled = ((Control) as LPASettings).AdditionalListBox.SelectedItems.Count > 0;
        }
    }
}
