using System;
using System.IO;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The Save page of the main window: saves the session database, with the files collected,
    /// as a report (.sdbz) in the folder chosen.
    /// </summary>
    internal class MainAppSaveViewModel : UserControlViewModel<Save>, ISaveViewModel
    {
        public Label SaveFileName { get; set; }
        public TextBox DestFolder { get; set; }

        internal MainAppSaveViewModel()
        {
            new MenuButton(this, 0, AppUi.Button.SaveApp, "Save"
                , "Alvovio.Diag.Ui.Net2.Images.Save_reflective_24.png"
                , "Alvovio.Diag.Ui.Net2.Images.Save_reflective_24_gray.png");
            Loaded += new ViewModelEventHandler(MainAppSaveViewModel_Loaded);
        }

        void MainAppSaveViewModel_Loaded(object sender, object eventArgs)
        {
            SaveFileName.Text = App.Current.GetSaveFilename();
        }

        public void ButtonBrowseClicked()
        {
            string folder = SdFolderBrowserDialog.ShowDialog();
            if (!string.IsNullOrEmpty(folder))
            {
                DestFolder.Text = folder;
            }
        }

        public void Save()
        {
            Save(DestFolder);
        }

        /// <summary>
        /// Saves the session as a report in the folder of destFolder; the wizard's Save page saves this way too.
        /// </summary>
        internal static void Save(TextBox destFolder)
        {
            string folder = destFolder.Text.Trim();
            if (string.IsNullOrEmpty(folder) || !SdPath.CreateDirPath(folder))
            {
                SdMessageBox.Show("Unable to create the folder: " + folder);
                return;
            }

            string destFile = Path.Combine(folder, App.Current.GetSaveFilename());
            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Asked whether to report a failure, the answer is yes: the user sees it.
                AppUi.Current.Save(App.Current.Sdb.FileNameInTemp, destFile, null, (pos, range) => true);
            }
            finally
            {
                Cursor.Current = cursor;
            }

            if (File.Exists(destFile))
            {
                App.Current.Sdb.IsDirty = false;
                SdMessageBox.Show("The report was saved to:" + Environment.NewLine + destFile);
            }
        }
    }
}
