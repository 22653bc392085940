/*
 * This user control edits load point scan settings. Three checkboxes choose what to scan, a list
 * box shows extra files and directories, and an embedded control holds the SMR settings. The
 * buttons forward their work to the LPASettingsViewModel held in DataContext. That view model
 * calls back into listBox1 and UpdateListItems. On load the controls are filled from the view
 * model; on OK the checkbox states are written back before the view model commits them.
 */
using System;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Alvovio.Diag.Ui.Net2
{
    public partial class LPASettings : SdUserControl
    {
        #region Constructor

        public LPASettings()
        {
            // SetTranslations needs the controls that InitializeComponent creates, so it must run
            // second.
            InitializeComponent();
            SetTranslations();
        }

        #endregion

        #region Controls Event Handlers

        void butAddFile_Click(object sender, EventArgs e)
        {
            ((LPASettingsViewModel)DataContext).AddFile();
        }

        void butAddDir_Click(object sender, EventArgs e)
        {
            ((LPASettingsViewModel)DataContext).AddDirectory();
        }

        void butRemove_Click(object sender, EventArgs e)
        {
            ((LPASettingsViewModel)DataContext).RemoveSelected();
        }

        void butOk_Click(object sender, EventArgs e)
        {
            var lps = ((LPASettingsViewModel) DataContext);

            // The checkbox states reach LpSettings only here, as new LpScanBool objects. Until OK
            // is pressed, toggling a checkbox leaves the settings untouched. chkBoxCommonDir maps
            // to ScanLP.
            lps.LpSettings.ScanLP = new LpScanBool(chkBoxCommonDir.Checked);
            lps.LpSettings.ScanAdditional = new LpScanBool(ChkBoxAdditionalDir.Checked);
            lps.LpSettings.ScanProgramFiles = new LpScanBool(chkBoxProgDir.Checked);

            ((LPASettingsViewModel) DataContext).OnClickedOk();
        }

        void butCancel_Click(object sender, EventArgs e)
        {
            ((LPASettingsViewModel) DataContext).OnClickedCancel();
        }

        #endregion

        #region Private Methods

        private void SetTranslations()
        {
            lbHeading1.Text = GetTranslation("LpaScanSettings_LT");
            chkBoxCommonDir.Text = GetTranslation("LpaScanProcessCommonDir_LT");
            chkBoxProgDir.Text = GetTranslation("LpaScanProgramDir_LT");
            ChkBoxAdditionalDir.Text = GetTranslation("LpaScanAdditionalDir_LT");
            butAddFile.Text = GetTranslation("AddFile_LT");
            butAddDir.Text = GetTranslation("AddDir_LT");
            button5.Text = GetTranslation("Remove_LT");
            button1.Text = GetTranslation("Ok_LT");
            button2.Text = GetTranslation("Cancel_LT");

            // These are the defaults used before a view model is attached: the add and remove
            // buttons are disabled and the common directory box is checked. LPASettings_Load
            // overwrites the checkbox states from the settings.
            butAddFile.Enabled = false;
            butAddDir.Enabled = false;
            button5.Enabled = false;

            ChkBoxAdditionalDir.Checked = false;
            chkBoxCommonDir.Checked = true;
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Remove stays enabled only while at least one path is selected.
            button5.Enabled = listBox1.SelectedItems.Count > 0;
        }

        private void ChkBoxAdditionalDir_CheckedChanged(object sender, EventArgs e)
        {
            // Checking the box enables adding and reloads the list from ScanMoreList, but only
            // when a view model is attached. Unchecking it disables all three buttons and empties
            // only the list box; the ScanMoreList entries are kept.
            if (ChkBoxAdditionalDir.Checked)
            {
                butAddFile.Enabled = true;
                butAddDir.Enabled = true;
                if (DataContext != null)
                {
                    UpdateListItems();
                }
            }

            else
            {
                butAddFile.Enabled = false;
                butAddDir.Enabled = false;
                button5.Enabled = false;
                listBox1.Items.Clear();
            }
        }

        private void LPASettings_Load(object sender, EventArgs e)
        {
            if (DataContext != null)
            {
                var lpsVmodel = ((LPASettingsViewModel) DataContext);

                // Setting ChkBoxAdditionalDir.Checked can raise CheckedChanged, which fills the
                // list on its own. The UpdateListItems call that follows fills it again whatever
                // the checkbox state.
                smrSetting.SetSMRSettings(lpsVmodel.SmrScan.SmrSetting);
                chkBoxCommonDir.Checked = lpsVmodel.LpSettings.ScanLP.IsSelected;
                chkBoxProgDir.Checked = lpsVmodel.LpSettings.ScanProgramFiles.IsSelected;
                ChkBoxAdditionalDir.Checked = lpsVmodel.LpSettings.ScanAdditional.IsSelected;

                UpdateListItems();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Rebuilds the list box from scratch so it matches ScanMoreList in order. RemoveSelected
        /// relies on this after it deletes entries.
        /// </summary>
        public void UpdateListItems()
        {
            var lpSettings = ((LPASettingsViewModel) DataContext);
            listBox1.Items.Clear();

            foreach (var sMore in lpSettings.LpSettings.ScanMoreList)
            {
                listBox1.Items.Add(sMore.Path);
            }
        }
        #endregion
    }
}
