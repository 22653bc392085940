/*
 * View model for a dialog that picks either a file or a directory for a load point scan, chosen
 * once by IsDir at construction. Title and SubTitle derive their text from that flag. Browse fills
 * Destination from a folder picker or an open-file dialog. Destination raises a change
 * notification so a bound field shows the picked path.
 */
using Alvovio.Diag.Ui;
using System;
using System.IO;
using Microsoft.Win32;

namespace Alvovio.Diag.Ui.Net3
{
    class AddFileViewModel : WindowViewModel<AddFile>
    {
        #region Variables

        private string _Destination;

        #endregion

        #region Properties
        public string Title { 
            get 
            {
                // For example, IsDir true gives "Add a Directory for Load Point Scan", and false
                // gives "Add a File for Load Point Scan".
                string dirOrFile = this.IsDir ? "Directory" : "File";
                return String.Format("Add a {0} for Load Point Scan", dirOrFile);
            } 
        }

        public string SubTitle
        {
            get
            {
                if (!IsDir)
                {
                    return "Add File:";
                }
                else
                {
                    return "Add Directory:";
                }
            }
        }

        public string Destination 
        {
            get
            {
                return this._Destination;
            }
            set
            {
                this._Destination = value;
                OnPropertyChanged("Destination");
            }
        }

        public bool IsDir { get; private set; }
        #endregion

        #region Methods
        internal AddFileViewModel(bool isDir)
        {
            this.IsDir = isDir;
        }

        internal void Browse()
        {
            if (IsDir)
            {
                // The folder dialog's return value is assigned as is, with no cancel check in this
                // method.
                this.Destination = SdFolderBrowserDialog.ShowDialog();
            }
            else
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.CheckFileExists = true;
                ofd.CheckPathExists = true;

                // ShowDialog returns a nullable bool, and null counts as cancel, so Destination
                // keeps its earlier value unless OK was chosen.
                if (ofd.ShowDialog() ?? false)
                {
                    this.Destination = ofd.FileName;
                }
            }
        }

        #endregion
    }
}
