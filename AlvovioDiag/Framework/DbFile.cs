/*
 * Manages the temporary database file that the rest of the app opens through OpenDb and
 * OpenDbLang. Read, Write, OpenFromRelaunch and Create set FileNameInTemp, the one path every open
 * uses. Dispose and the finalizer force other connections closed and then delete that file, while
 * Detach releases it without deleting it. Save packs a database into a 7z archive together with
 * extra files. Create copies a template database to a temp file named after the machine and the
 * current time.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Alvovio.Diag.Framework.Win;
using System.Collections.Generic;
using System.Text;


namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Settings in the SST4 database file
    /// </summary>
    public abstract class DbFile : IDisposable
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public DbFile()
        {
            Settings = new DbFileSetting();
        }
        #endregion

        #region Destructor
        /// <summary>
        /// Destructor
        /// </summary>
        ~DbFile()
        {
            // Runs the same cleanup as Dispose, so an undisposed instance still deletes its temp
            // file when finalized.
            Dispose(false);
        }
        #endregion


        #region Methods
        /// <summary>
        /// Reading
        /// </summary>
        public void Read(string sdbFileName, string sdbzFileName)
        {
            // There are three cases. With no database name, both names are cleared. With a
            // database name alone, the file is copied into the temp directory and opened there.
            // With an sdbz name too, the given database path is used directly and the sdbz name is
            // kept as the original. Each non-empty case marks the file read-only and reloads
            // Settings.
            if (string.IsNullOrEmpty(sdbFileName))
            {
                FileNameInTemp = null;
                FileNameOriginal = null;
                return;
            }

            if (string.IsNullOrEmpty(sdbzFileName))
            {

                // Only the file name is kept, so a path ending in data.sdb becomes data.sdb in the
                // temp directory. A copy failure is ignored and the temp name is still used.
                FileNameInTemp = Path.Combine(Path.GetTempPath(), Path.GetFileName(sdbFileName));
                FileNameOriginal = sdbFileName;

                try
                {
                    // A file already in the temp directory is not copied onto itself (Mono would empty it).
                    if (!string.Equals(Path.GetFullPath(FileNameOriginal), Path.GetFullPath(FileNameInTemp), StringComparison.OrdinalIgnoreCase))
                        File.Copy(FileNameOriginal, FileNameInTemp, true);
                }
                catch (Exception ) 
                { 
                }

            }
            else
            {
                FileNameInTemp = sdbFileName;
                FileNameOriginal = sdbzFileName;
            }
            IsReadOnly = true;

            Settings.Lookup();
        }
        /// <summary>
        /// Write
        /// </summary>
        internal void Write(string sdbFileName)
        {
            // Create calls this after copying the template, so the new file becomes the open
            // database and is writable.
            FileNameInTemp = sdbFileName;
            FileNameOriginal = string.Empty;
            IsReadOnly = false;
        }


        /// <summary>
        /// Relaunched
        /// </summary>
        public void OpenFromRelaunch()
        {
            // The temp database path comes from the relaunch command-line option, and its debug
            // log is written beside it with a .log suffix.
            FileNameInTemp = App.Current.CmdLine.GetCmdOption<string>(CmdLineOption.relaunch);
            DebugLog.Current.Initialize(FileNameInTemp + ".log", false, false);
            FileNameOriginal = string.Empty;
            IsReadOnly = false;

            // Records a UserScan entry with an empty message in the reopened database.
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                DbLog.Entry(db, DbLog.EntryType.UserScan, new ObjectName(), string.Empty);
            }

        }


        /// <summary>
        /// Opens the database within
        /// </summary>
        public Db OpenDb(ObjectName source)
        {
            return new Db(FileNameInTemp, source, false);
        }

        /// <summary>
        /// Open the database within
        /// </summary>
        public DbLang OpenDbLang(ObjectName source)
        {
            return new DbLang(FileNameInTemp, source, true);
        }

        /// <summary>
        /// Forces other instances of Db that have opened this file to close
        /// to release their locks
        /// </summary>
        /// <param name="dbFileName"></param>
        public void ForceClose(string dbFileName, bool reportOpensUsingTelemetry)
        {
            // Db.ForceClose returns a list of the opens it found. A telemetry ping is sent only
            // when that list is non-empty, App.Current exists and the caller asks for it.
            List<string> dbOpens = Db.ForceClose(dbFileName, true);
            if (App.Current != null)
            {
                if (dbOpens.Count > 0)
                {
                    if (reportOpensUsingTelemetry)
                    {
                        DbOpensWhenSave.SendPing(dbOpens);
                    }
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Destroys the temp file
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A virtual function to for the actual disposing
        /// </summary>
        /// <param name="disposedStatus"></param>
        protected virtual void Dispose(bool disposedStatus)
        {
            // The flag is set before cleanup so that repeated Dispose calls do nothing.
            if (!_IsDisposed)
            {
                // Set to true so as to not dispose again
                _IsDisposed = true;

                if (!string.IsNullOrEmpty(FileNameInTemp))
                {
                    // Other connections are closed first so none of them holds the file while it
                    // is deleted; delete errors are ignored.
                    ForceClose(FileNameInTemp, false);
                    try
                    {
                        File.Delete(FileNameInTemp);
                    }
                    catch (Exception )
                    {
                    }
                }
            }
        }

        /// <summary>
        /// To be called after file is created
        /// </summary>
        public virtual void Create()
        {
        }

        /// <summary>
        /// Releases the file without deleting it: clearing FileNameInTemp makes a later Dispose
        /// skip the delete.
        /// </summary>
        public void Detach()
        {
            if (!string.IsNullOrEmpty(FileNameInTemp))
            {
                ForceClose(FileNameInTemp, false);
                FileNameInTemp = string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// Zips the database file to the destination file
        /// </summary>
        public static void Save(string sourceFile, string destFile, St7z.ProgressCallbackFn callback)
        {
            // The source is force-closed first so no open connection holds it while it is zipped.
            App.Current.Sdb.ForceClose(sourceFile, true);

            string folderError;

            if (SdFile.IsFolderPresent(Path.GetDirectoryName(destFile), out folderError))
            {

                St7z zip = new St7z(destFile);
                if (!zip.AddFile(sourceFile, null, callback))
                {
                    // The error message and ping appear only when the callback, called with
                    // ulong.MaxValue for both arguments, returns true. Either way, the extra
                    // entries below are still added.
                    if (callback(ulong.MaxValue, ulong.MaxValue))
                    {
                        SdbzSaveError.SendPing();
                        MessageBox.Show(
                            "Unable to zip the file: " + sourceFile + Environment.NewLine +
                            " to destination: " + destFile + Environment.NewLine +
                            zip.ExceptionMessage + Environment.NewLine +
                            "Please choose a different save location and try again."
                            );
                    }
                }

                String tempFiles = App.Current.PrivateTempDir;

                try
                {
                    // Any failure adding files.7z or the Version entry is ignored, so these extras
                    // never stop the save.
                    zip.AddFile(tempFiles + "\\files.7z", null, callback);
                }
                catch
                {
                }

                try
                {
                    string tempFile = tempFiles + "\\Version";
                    // A small Version file with fixed ASCII text is written to the private temp
                    // directory and added to the archive.
                    File.WriteAllText(tempFile, "2.1", System.Text.Encoding.ASCII);
                    zip.AddFile(tempFile, null, callback);
                }
                catch
                {
                }
            }
            else
            {
                MessageBox.Show("Unable to create the folder." + Environment.NewLine + folderError);
            }
        }

        /// <summary>
        /// Copies the named template from the execution directory to a new temp file and makes it
        /// the writable database. File.Copy does not overwrite, so a second call within the same
        /// second produces the same name and throws.
        /// </summary>
        public bool Create(App app, string sourceFile, string ext)
        {
            String sdbzFileName = Path.Combine(Path.GetTempPath(), GetMachineName() + ext);
            String dbFile = Path.Combine(app.ExecutionDir, sourceFile);

            File.Copy(dbFile, sdbzFileName);
            Write(sdbzFileName);
            return true;
        }

        private string GetMachineName()
        {
            string machineName = "BrileRo_";
            try
            {
                machineName = System.Environment.MachineName;
            }
            catch { }

            // "BrileRo_" is used only if reading the machine name throws.
            return machineName + "__" + GetDateNow();
        }


        private string GetDateNow()
        {
            DateTime datetime = DateTime.Now;
            string year, month, day, hours, minutes, seconds;

            year = datetime.Year.ToString();
            month = MakeTwoDigit(datetime.Month.ToString());
            day = MakeTwoDigit(datetime.Day.ToString());
            hours = MakeTwoDigit(datetime.Hour.ToString());
            minutes = MakeTwoDigit(datetime.Minute.ToString());
            seconds = MakeTwoDigit(datetime.Second.ToString());

            // Produces year_month_day__hour_minute_second in local time with two-digit parts, so
            // names from one machine sort by time.
            return string.Format("{0}_{1}_{2}__{3}_{4}_{5}", year, month, day, hours, minutes, seconds);
        }


        /// <summary>
        /// Pads a one-character number with a leading zero: 7 becomes 07, while 12 is unchanged.
        /// </summary>
        private string MakeTwoDigit(string digits)
        {
            string digitsEx = digits;

            if (digitsEx.Length == 1)
            {
                digitsEx = string.Format("0{0}", digits);
            }

            return digitsEx;
        }

        #endregion

        #region Properties


        /// <summary>
        /// Name of the UNZIP'd file in the temp directory
        /// </summary>
        public string FileNameInTemp
        {
            // This is the one path used by every OpenDb and OpenDbLang call and deleted by
            // Dispose; empty or null means there is nothing to release.
            get;
            private set;
        }

        /// <summary>
        /// Name of the original file
        /// </summary>
        public string FileNameOriginal
        {
            get;
            private set;
        }

        /// <summary>
        /// Is it read-only
        /// </summary>
        public bool IsReadOnly
        {
            get;
            set;
        }

        /// <summary>
        /// Settings stored in the database file
        /// </summary>
        public DbFileSetting Settings
        {
            get;
            private set;
        }

        #endregion

        #region Members

        private bool _IsDisposed;

        #endregion
    }
}
