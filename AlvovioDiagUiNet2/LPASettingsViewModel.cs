/*
 * Holds an editable copy of the load point settings for the LPASettings control. The copy is
 * cloned from the main view model at construction and written back only on OK, so Cancel discards
 * the edits. The boolean properties wrap the IsSelected flags and announce changes to IsOkEnabled.
 * The add and remove methods update ScanMoreList and the control's listBox1 directly.
 */
using System.Collections;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Alvovio.Diag.Ui.Net2
{
    [Language.Localize]
    public class LPASettingsViewModel : UserControlViewModel<LPASettings>
    {
        #region Fields

        LPAButSetting _LPAButSetting;
        private bool _IsRemoveButtonEnabled;

        #endregion

        #region Public Properties

        /// <summary>
        /// Unlike LpSettings, this is not cloned: it is read from the button setting on every
        /// access.
        /// </summary>
        public SmrScan SmrScan { get { return _LPAButSetting.SmrScan; } }
        public LpSettings LpSettings { get; private set; }

        public bool IsScanLP
        {
            get { return LpSettings.ScanLP.IsSelected; }

            set
            {
                LpSettings.ScanLP.IsSelected = value;
                // Changing a selection can change whether OK is allowed, so listeners of
                // IsOkEnabled are notified.
                OnPropertyChanged(@"IsOkEnabled");
            }
        }

        public bool IsScanProgramFiles
        {
            get { return LpSettings.ScanProgramFiles.IsSelected; }

            set
            {
                LpSettings.ScanProgramFiles.IsSelected = value;
                OnPropertyChanged(@"IsOkEnabled");
            }
        }
        public bool IsRemoveButtonEnabled
        {
            get { return _IsRemoveButtonEnabled; }

            set
            {
                _IsRemoveButtonEnabled = value;
                OnPropertyChanged(@"IsRemoveButtonEnabled");
            }
        }

        public bool IsScanOthers
        {
            get { return LpSettings.ScanAdditional.IsSelected; }

            set
            {
                LpSettings.ScanAdditional.IsSelected = value;
                OnPropertyChanged(@"IsScanOthers");
                OnPropertyChanged(@"IsOkEnabled");
            }
        }

        /// <summary>
        /// OK is allowed when at least one of the three scan kinds is selected. For example, all
        /// three false gives false, and only ScanAdditional true gives true.
        /// </summary>
        public bool IsOkEnabled
        {
            get
            {
                if (LpSettings.ScanAdditional.IsSelected == false
                    && LpSettings.ScanLP.IsSelected == false
                    && LpSettings.ScanProgramFiles.IsSelected == false) return false;
                
                return true;
            }
        }

        #endregion

        #region Public Methods

        public LPASettingsViewModel(LPAButSetting lpaButSetting)
        {
            _LPAButSetting = lpaButSetting;

            // Because this is a clone, edits here do not reach the main view model until
            // OnClickedOk assigns this copy back.
            LpSettings = ((LPAUiMainViewModel) _LPAButSetting.ViewModel).LpSettings.Clone();
        }

        #endregion

        #region Internal Methods

        internal void AddFile()
        {
            // The constructor argument is false for a file and true for a directory. On OK the
            // chosen path is stored in the settings and shown in the list box; cancelling the
            // dialog changes nothing.
            AddFileViewModel addDir = new AddFileViewModel(false);

            if (addDir.ShowDialog() == DialogResult.OK)
            {
                LpSettings.ScanMoreList.Add(new ScanMore(ScanMore.ScanMoreType.File, addDir.Destination));
                Control.listBox1.Items.Add(addDir.Destination);
            }
        }

        internal void AddDirectory()
        {
            AddFileViewModel addDir = new AddFileViewModel(true);

            if (addDir.ShowDialog() == DialogResult.OK)
            {
                LpSettings.ScanMoreList.Add(new ScanMore(ScanMore.ScanMoreType.Directory, addDir.Destination));
                Control.listBox1.Items.Add(addDir.Destination);
            }
        }

        /// <summary>
        /// Commits in this order: the cloned settings go back to the main view model, the embedded
        /// control's values go into the shared SmrSetting, and then the view closes.
        /// </summary>
        internal void OnClickedOk()
        {
            ((LPAUiMainViewModel) _LPAButSetting.ViewModel).LpSettings = LpSettings;

            Control.smrSetting.GetSMRSettings(_LPAButSetting.SmrScan.SmrSetting);
            _LPAButSetting.CloseButton();
        }

        internal void OnClickedCancel()
        {
            _LPAButSetting.CloseButton();
        }
        #endregion

        internal void RemoveSelected()
        {
            // Each selected path is matched by its text, and the first ScanMoreList entry with
            // that Path is removed. So each selected item removes one entry. Afterwards the list
            // box is rebuilt from the settings.
            foreach (string selected in Control.listBox1.SelectedItems)
            {
                var index = FindSelected(selected, LpSettings.ScanMoreList);

                if (index != -1)
                    LpSettings.ScanMoreList.RemoveAt(index);
            }

            Control.UpdateListItems();
        }

        /// <summary>
        /// A linear search that returns the zero-based index of the first match, or -1 for a null
        /// or empty item or when nothing matches. For example, with paths [A, B] and item B it
        /// returns 1.
        /// </summary>
        int FindSelected(string item, IList<ScanMore> list)
        {
            if (string.IsNullOrEmpty(item))
                return -1;

            var index = 0;

            foreach (var reg in list)
            {
                if (item.Equals(reg.Path))
                    return index;

                index++;
            }

            return -1;
        }
    }
}
