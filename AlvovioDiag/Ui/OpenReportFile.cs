using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// Opens a saved report (.sdbz) as the session database: the database and the archive of
    /// collected files are taken out of the report, then the database is read. A plain database
    /// file (.sdb) is read as it is. Front ends override how the progress is shown and what
    /// happens once the database is read.
    /// </summary>
    public abstract class OpenReportFile
    {
        const string ReportFilter = "Reports (*.sdbz)|*.sdbz|Databases (*.sdb)|*.sdb|All files (*.*)|*.*";

        /// <summary>
        /// Names of the extra entries DbFile.Save puts beside the database in a report.
        /// </summary>
        const string FilesArchiveEntry = "Files.7z";
        const string VersionEntry = "Version";

        protected OpenReportFile()
        {
        }

        /// <summary>
        /// The report to open; without it Open asks the user for one.
        /// </summary>
        protected OpenReportFile(string file)
        {
            File = file;
        }

        public string File { get; private set; }

        /// <summary>
        /// Opens the report. With waitForCompletion the report is taken apart and read before
        /// this returns; otherwise the work runs in the background behind the front end's
        /// progress dialog and this returns at once.
        /// </summary>
        public void Open(bool waitForCompletion)
        {
            string file = File;
            if (string.IsNullOrEmpty(file))
            {
                file = AskForFile();
                if (string.IsNullOrEmpty(file))
                {
                    return;
                }
            }

            string sdbFile = null;
            if (waitForCompletion)
            {
                try
                {
                    sdbFile = ExtractReport(file);
                }
                catch (Exception ex)
                {
                    ShowError(file, ex);
                    return;
                }
                Read(file, sdbFile);
            }
            else
            {
                ShowProgressDialog(file,
                    bw => { sdbFile = ExtractReport(file); },
                    e =>
                    {
                        if (e.Error != null)
                        {
                            ShowError(file, e.Error);
                        }
                        else if (!e.Cancelled)
                        {
                            Read(file, sdbFile);
                        }
                    });
            }
        }

        /// <summary>
        /// Makes the database the session database. Front ends override it to rebuild their UI
        /// on the new data.
        /// </summary>
        protected virtual void ReadFile(string sdbFile, string sdbzFile)
        {
            App.Current.Sdb.Read(sdbFile, sdbzFile);
        }

        /// <summary>
        /// Shows the dialog that stands while the report opens, and returns it so it can be
        /// closed when done. The base shows none.
        /// </summary>
        protected virtual IOpenReportFileUi OpenFileDialog(string file)
        {
            return null;
        }

        /// <summary>
        /// Runs workfn in the background behind the dialog of OpenFileDialog, then closes the
        /// dialog and calls work_complete_fn on the calling thread.
        /// </summary>
        protected virtual void ShowProgressDialog(
            string filename,
            Action<BackgroundWorker> workfn,
            Action<RunWorkerCompletedEventArgs> work_complete_fn)
        {
            IOpenReportFileUi ui = OpenFileDialog(filename);

            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (sender, e) => workfn(bw);
            bw.RunWorkerCompleted += (sender, e) =>
            {
                if (ui != null)
                {
                    ui.CloseDialog();
                }
                work_complete_fn(e);
            };
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// A report gives its extracted database; a plain database file is read where it is.
        /// </summary>
        void Read(string file, string sdbFile)
        {
            if (sdbFile == null)
            {
                ReadFile(file, null);
            }
            else
            {
                ReadFile(sdbFile, file);
            }
        }

        string AskForFile()
        {
            using (var dialog = new System.Windows.Forms.OpenFileDialog())
            {
                dialog.Filter = ReportFilter;
                dialog.CheckFileExists = true;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return dialog.FileName;
                }
            }
            return null;
        }

        /// <summary>
        /// Takes the database of the report into the temp directory and the archive of collected
        /// files into the private temp directory. Returns the database path, or null when the
        /// file is not an archive (a plain database); a file that is not there is an error.
        /// </summary>
        static string ExtractReport(string file)
        {
            St7z report = new St7z(file);
            List<St7zFileInfo> entries;
            if (!report.ListPackedFiles(out entries))
            {
                if (!System.IO.File.Exists(file))
                {
                    throw new FileNotFoundException("The file does not exist.", file);
                }
                return null;
            }

            string sdbFile = null;
            foreach (St7zFileInfo entry in entries)
            {
                if ((entry.attrib & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    continue;
                }

                string name = Path.GetFileName(entry.filename);
                string destination;
                if (name.Equals(FilesArchiveEntry, StringComparison.OrdinalIgnoreCase))
                {
                    if (string.IsNullOrEmpty(App.Current.PrivateTempDir))
                    {
                        continue;
                    }
                    destination = Path.Combine(App.Current.PrivateTempDir, FilesArchiveEntry);
                }
                else if (name.Equals(VersionEntry, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                else
                {
                    destination = Path.Combine(Path.GetTempPath(), name);
                    sdbFile = destination;
                }

                if (System.IO.File.Exists(destination))
                {
                    System.IO.File.Delete(destination);
                }
                if (!report.ExtractFile(entry.filename, destination))
                {
                    throw new IOException(report.ExceptionMessage);
                }
            }

            if (sdbFile == null)
            {
                throw new InvalidDataException("The report holds no database: " + file);
            }
            return sdbFile;
        }

        static void ShowError(string file, Exception ex)
        {
            MessageBox.Show("Unable to open the report: " + file + Environment.NewLine + ex.Message);
        }
    }
}
