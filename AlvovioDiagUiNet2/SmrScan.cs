using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win.SMR;
using Alvovio.Diag.Tables;
using FinalResultType = Alvovio.Diag.Ui.GlobalSmr.FinalResultType;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// What all SMR scans of this front end share: whether the SMR engine can run here, whether
    /// the reputation database answered the last check, and the end-of-scan event type.
    /// </summary>
    public abstract class SmrScanBase : GlobalSmr
    {
        public delegate void SmrScanCompleteHandler(FinalResultType result, Exception ex);

        /// <summary>
        /// The last answer of the reputation database, whichever scan asked.
        /// </summary>
        public static new bool IsRepDbAvailable { get; private set; }

        /// <summary>
        /// The SMR engine ships beside the program; without it neither Power Eraser nor Load
        /// Point Analysis can run.
        /// </summary>
        public static bool IsSMRSupported()
        {
            return File.Exists(Path.Combine(App.Current.ExecutionDir, Invoke.SmrDll));
        }

        /// <summary>
        /// Checks the reputation database; the answer is kept for every scan.
        /// </summary>
        public new bool UpdateIsRepDbAvailable()
        {
            IsRepDbAvailable = base.UpdateIsRepDbAvailable();
            return IsRepDbAvailable;
        }

        /// <summary>
        /// Several Power Eraser scans of one session save the same file again; only the first row
        /// of each file (same target, same MD5) is kept for display.
        /// </summary>
        public static void ClearDuplicateSPEDataOnDisplay()
        {
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                Sql.ExecuteRows(db, "delete from SmrFileTbl where RowId not in (select min(RowId) from SmrFileTbl group by SmrTarget, SmrMD5)");
            }
        }
    }

    /// <summary>
    /// One SMR scan run from the UI: it makes the engine, runs the scan in the background and
    /// raises ScanComplete on the thread that started it.
    /// </summary>
    public abstract class SmrScan : SmrScanBase
    {
        BackgroundWorker _Worker;

        public event SmrScanCompleteHandler ScanComplete;

        /// <summary>
        /// Makes the engine for this machine. Returns whether the engine wants a reboot first.
        /// </summary>
        public bool CreateSmr()
        {
            return CreateSmr(App.Current.MachineId);
        }

        /// <summary>
        /// Starts the scan; ScanComplete tells how it ended.
        /// </summary>
        public void StartScan()
        {
            NewScanGuid();
            _Worker = new BackgroundWorker();
            _Worker.WorkerSupportsCancellation = true;
            _Worker.DoWork += Worker_DoWork;
            _Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            _Worker.RunWorkerAsync();
        }

        /// <summary>
        /// True from StartScan until the scan ended.
        /// </summary>
        public bool IsScanning
        {
            get { return _Worker != null && _Worker.IsBusy; }
        }

        /// <summary>
        /// Asks the running scan to stop; the engine's current step still ends first.
        /// </summary>
        public void CancelScan()
        {
            if (_Worker != null && _Worker.IsBusy)
            {
                _Worker.CancelAsync();
            }
        }

        /// <summary>
        /// The scan's work, on the worker thread.
        /// </summary>
        protected abstract SmrProgramList Scan();

        void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            SmrProgramList programs = Scan();
            if (_Worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            e.Result = programs;
        }

        void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            FinalResultType result;
            if (e.Error != null)
            {
                result = FinalResultType.Abnormal;
            }
            else if (e.Cancelled)
            {
                result = FinalResultType.UserCanceled;
            }
            else
            {
                SmrProgramList programs = e.Result as SmrProgramList;
                if (programs != null)
                {
                    SmrProgramList = programs;
                }
                result = FinalResultType.Completed;
            }

            if (ScanComplete != null)
            {
                ScanComplete(result, e.Error);
            }
        }

        /// <summary>
        /// The programs the scan found or a removal saved; null when there are none to show.
        /// Setting a list also counts it into the filters.
        /// </summary>
        public new SmrProgramList SmrProgramList
        {
            get { return _SmrProgramList; }
            set
            {
                if (value != null)
                {
                    base.SmrProgramList = value;
                }
                _SmrProgramList = value;
            }
        }
        SmrProgramList _SmrProgramList;

        /// <summary>
        /// Reads the programs a removal saved (its undo information) back into the program list;
        /// a file that cannot be read leaves the list null.
        /// </summary>
        public void DeserializePrograms(string file)
        {
            try
            {
                SmrProgramList = Smr.DeserializePrograms(file);
            }
            catch (Exception)
            {
                SmrProgramList = null;
            }
        }

        /// <summary>
        /// Lets go of the engine.
        /// </summary>
        public void DisposeSmr()
        {
            if (Smr != null)
            {
                Smr.Dispose();
                Smr = null;
            }
        }
    }

    /// <summary>
    /// The Power Eraser scan: the engine's definitions are brought up to date, then it looks for
    /// suspicious programs.
    /// </summary>
    public class SmrScanSPE : SmrScan
    {
        protected override SmrProgramList Scan()
        {
            new PingStart(SmrType.Spe, ScanGuid);
            Smr.CheckForUpdates();
            return Smr.FindSuspiciousPrograms();
        }
    }

    /// <summary>
    /// The Load Point Analysis scan: the engine lists the programs started from load points. The
    /// files found, and those the settings add, are recorded with their hashes (SmrLpFile), then
    /// the registry values the engine named, the files' reputation (when the reputation database
    /// answered) and their load point tests; the results page reads those rows.
    /// </summary>
    public class SmrScanLPA : SmrScan
    {
        /// <summary>
        /// What to scan, as the settings page set it; null scans the load points only.
        /// </summary>
        public LpSettings LpSettings { get; set; }

        protected override SmrProgramList Scan()
        {
            new PingStart(SmrType.Lpa, ScanGuid);
            LpSettings settings = LpSettings ?? new LpSettings();
            SmrProgramList programs = settings.ScanLP.IsSelected ? Smr.FindLoadpoints() : null;
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                Os.FileInfoCollector collector = new Os.FileInfoCollector(db);
                foreach (SmrProgram program in (IEnumerable<SmrProgram>)programs ?? new SmrProgram[0])
                {
                    Record(db, collector, program.Target, program.Type);
                }
                Os.WinFolder winFolder = settings.ScanProgramFiles.IsSelected ? Os.WinFolder.Lookup(db) : null;
                if (winFolder != null)
                {
                    RecordDirectory(db, collector, winFolder.ProgramFiles, SearchOption.AllDirectories);
                }
                foreach (ScanMore scanMore in settings.ScanAdditional.IsSelected ? settings.ScanMoreList : new List<ScanMore>())
                {
                    if (scanMore.Type == ScanMore.ScanMoreType.File)
                        Record(db, collector, scanMore.Path, Smr.ProgramType.Other);
                    else
                        RecordDirectory(db, collector, scanMore.Path, scanMore.Type == ScanMore.ScanMoreType.DirWithSubs ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                }
            }
            new Os.LpaRegistry().Collect(SmrMessageList);
            if (IsRepDbAvailable)
            {
                new Os.SmrLpRep().Collect();
                new Os.SmrLpTest().Test();
            }
            new Os.LpaStatus().Save(IsRepDbAvailable ? Os.LpaStatus.StatusType.DetectionsSent : Os.LpaStatus.StatusType.SummaryReady);
            return programs;
        }

        /// <summary>
        /// A file that is there gets both hashes and its load point row.
        /// </summary>
        static void Record(Db db, Os.FileInfoCollector collector, string path, Smr.ProgramType type)
        {
            try
            {
                long fileId = collector.CollectFileInfo(path, SystemView.Native);
                Os.FileInfo file = fileId == 0 ? null : Os.FileInfo.Lookup(db, fileId);
                if (file != null && file.IsPresent())
                {
                    collector.CollectFileHash(file, Os.FileInfoCollector.HashType.Md5);
                    collector.CollectFileHash(file, Os.FileInfoCollector.HashType.Sha256);
                    new SmrLpFile(file.UID, file.Name, type).Write(db);
                }
            }
            catch (Exception)
            {
            }
        }

        static void RecordDirectory(Db db, Os.FileInfoCollector collector, string path, SearchOption option)
        {
            string[] files;
            try
            {
                files = Directory.GetFiles(path, "*", option);
            }
            catch (Exception)
            {
                return;
            }
            foreach (string file in files)
            {
                Record(db, collector, file, Smr.ProgramType.File);
            }
        }
    }

    /// <summary>
    /// Status of SMR programs as the result lists show it.
    /// </summary>
    public static class LpaData
    {
        public static SmrLpFileTbl.StatusType GetProgramStatus(SmrProgram smrProgram)
        {
            return SpeSmrItem.ConvertDisposition(smrProgram.Disposition);
        }
    }
}
