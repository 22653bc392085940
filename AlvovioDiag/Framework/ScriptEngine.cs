/*
 * Runs the product script files of a scan in two passes on one background worker, the Reboot pass
 * first and the NonReboot pass after it, and reports progress, low disk space, cancellation and
 * the scan's start and stop. Start stamps a fresh ScanGuid shared by the scan's pings and scripts,
 * sizes the overall progress and launches the worker. Each pass reads the script files due for it
 * from the session database, runs them one by one, then updates the scan rows. The completion
 * handler chains the passes, so the stop ping and Done follow the whole scan.
 */
namespace Alvovio.Diag.Framework {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Alvovio.Diag.Tables;

    public class ScriptEngine {

        internal const string ScriptEngineDll = "ScriptEngine.dll";
        internal const string PingOperation = "SymHelp";
        internal string ScanGuid { get; private set; }

        /// <summary>
        /// Single instance reached through Current; the private constructor wires the worker once,
        /// so the same worker and handlers serve every scan.
        /// </summary>
        private static readonly ScriptEngine _Instance = new ScriptEngine();
        private readonly BackgroundWorker m_bgWorker = new BackgroundWorker();
        /// <summary>
        /// Selects which pass the next RunBackgroundThread call performs; Start sets it to Reboot
        /// and it moves to NonReboot between passes.
        /// </summary>
        private ScanType Type;
        private DateTime _StartTime;

        public delegate void DoneEventHandler();
        public event DoneEventHandler Done;

        /// <summary>
        /// Free space on the drive the scan writes to (the private temp folder, which holds the
        /// session database and the collected files) is low; raised on the scan's thread before a
        /// script file runs. A handler may Cancel the scan.
        /// </summary>
        public delegate void DiskSpaceErrorHandler(DiskSpace diskSpace);
        public event DiskSpaceErrorHandler DiskError;

        private const long BytesPerMB = 1024 * 1024;

        private ScriptEngine() {
            m_bgWorker.WorkerSupportsCancellation = true;
            m_bgWorker.DoWork += new DoWorkEventHandler(RunBackgroundThread);
            m_bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_bgWorker_RunWorkerCompleted);
        }

        public static ScriptEngine Current {
            get {
                return _Instance;
            }
        }

        public void Start() {
            Start(true);
        }

        /// <summary>
        /// With inNewThread false both passes run in turn on the caller's thread with a null worker
        /// and null event args, and the completion handler is not raised.
        /// </summary>
        public void Start(bool inNewThread) {
            EventLog.Write(EventLog.EventId.EventId_2);
            this.ScanGuid = SdGuid.Guid();
            PingStart pingStart = new PingStart(PingOperation, this.ScanGuid);
            _StartTime = DateTime.Now;
            Type = ScanType.Reboot;
            // The progress total is the count of all script files whose status is not 2, set once
            // to cover both passes.
            SetOverallStatus();

            if (inNewThread) {
                m_bgWorker.RunWorkerAsync((object) null);
            } else {
                RunBackgroundThread(null, null);
                Type = ScanType.NonReboot;
                RunBackgroundThread(null, null);
            }
        }

        private void SetOverallStatus() {
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName(this))) {
                Sql<SdProdScriptFileTbl> sql = new Sql<SdProdScriptFileTbl>(db);
                sql.Where.And(SdProdScriptFileTbl.StatusI, SqlWhere.Operator.NotEqual, 2);
                App.Current.ProgressOverall.Reset(Progress.ModeType.Continuous, string.Empty, sql.RowCount());
                App.Current.ProgressOverall.ItemCountStr = "script files";
                App.Current.ProgressSubItem.Clear();
            }
        }

        public void Cancel() {
            m_bgWorker.CancelAsync();

            App.Current.ProgressOverall.UpdateOperation("Canceling...");
        }

        /// <summary>
        /// Runs once per pass. After the Reboot pass it restarts the same worker for the NonReboot
        /// pass. That is legal here because the worker is no longer busy once this event is raised.
        /// The stop report and Done come only after the second pass, or after a canceled first pass.
        /// </summary>
        private void m_bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (Type == ScanType.NonReboot || e.Cancelled) {
                SendPings(e);
                OnDone();
            }
            else if (Type == ScanType.Reboot) {
                Type = ScanType.NonReboot;
                m_bgWorker.RunWorkerAsync((object)null);
            }
            else {
                OnDone();
            }
        }

        /// <summary>
        /// The stop ping reports Canceled before Error, and an error before Succeeded; the duration
        /// spans both passes because _StartTime is set only in Start.
        /// </summary>
        private void SendPings(RunWorkerCompletedEventArgs e) {
            TimeSpan duration = DateTime.Now.Subtract(_StartTime);
            int numScansRunning = NumScansRunning();

            if (e.Cancelled) {
                PingStop pingStop = new PingStop(PingOperation, this.ScanGuid, PingStop.StatusType.Canceled, duration.TotalSeconds);
            } else if (e.Error != null) {
                PingStop pingStop = new PingStop(PingOperation, this.ScanGuid, PingStop.StatusType.Error, duration.TotalSeconds, e.Error.Message);
            } else if (numScansRunning != 0) {
                PingStop pingStop = new PingStop(PingOperation, this.ScanGuid, PingStop.StatusType.Error, duration.TotalSeconds, "Scans running: " + numScansRunning);
            } else {
                PingStop pingStop = new PingStop(PingOperation, this.ScanGuid, PingStop.StatusType.Succeeded, duration.TotalSeconds);
            }
            EventLog.Write(EventLog.EventId.EventId_3);
        }

        private int NumScansRunning() {
            int numRunning = 0;
            return numRunning;
        }

        /// <summary>
        /// sender and e are null when Start calls this directly. A cancel stops the file loop, but
        /// the scan rows are still updated afterwards, since those calls sit outside the inner try.
        /// </summary>
        private void RunBackgroundThread(Object sender, DoWorkEventArgs e) {
            BackgroundWorker worker = sender as BackgroundWorker;
            HashSet<long> row_ids = new HashSet<long>();

            try {
                using (Db db = App.Current.Sdb.OpenDb(new ObjectName(this))) {
                    try {
                        DbVar.Set(db, "Sd.DateCreated", DateTime.Now.ToString(), new ObjectName(this));
                        SendProductScanPings(db);
                        foreach (SdProdScriptFile script_file in GetScriptFilesToRun(db)) {
                            try {
                                RunScriptFile(worker, db, script_file);
                                // The scan row id is kept only when a file runs without an
                                // exception; the set collapses a scan's several files to one id,
                                // so a scan is marked Success if any one of its files ran.
                                row_ids.Add(script_file.ProdScanRowId);
                            }
                            catch (OperationCanceledException) {
                                if (e != null) e.Cancel = true;
                                break;
                            }
                            catch {
                            }
                        }
                    }
                    catch {
                    }
                    UpdateProductScans(db, row_ids);
                    UpdateCanceledScans(db);
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Checks the engine's own worker rather than a passed one, so callers need no worker
        /// argument.
        /// </summary>
        internal void CheckForCancel() {
            if ((m_bgWorker != null) && (m_bgWorker.CancellationPending))
                throw new OperationCanceledException();
        }

        void RunScriptFile(BackgroundWorker worker, Db db, SdProdScriptFile script_file) {
            // The stored resource path is relative to the execution directory and is made absolute
            // on the row before the file runs.
            script_file.ResourceFile = System.IO.Path.Combine(App.Current.ExecutionDir, script_file.ResourceFile);
            UpdateProgress(script_file.ResourceName);
            // Disk space is checked before cancellation, so a DiskError handler that calls Cancel
            // stops the scan before this file runs.
            CheckDiskSpace();
            CheckForCancel();

            new ScriptFile(script_file, script_file.GetProductShortName(db)).Run(worker, this.ScanGuid);

            CheckForCancel();
        }

        /// <summary>
        /// Below 100 MB free DiskError reports LessThan100, below 200 MB LessThan200. A drive whose
        /// free space cannot be read is not reported.
        /// </summary>
        void CheckDiskSpace() {
            if (DiskError == null)
                return;
            long freeMB;
            try {
                // Integer division truncates, so 104,857,599 free bytes count as 99 MB and report
                // LessThan100.
                freeMB = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(App.Current.PrivateTempDir)).AvailableFreeSpace / BytesPerMB;
            } catch (Exception) {
                return;
            }
            if (freeMB < 100)
                DiskError(DiskSpace.LessThan100);
            else if (freeMB < 200)
                DiskError(DiskSpace.LessThan200);
        }

        void UpdateProgress(string script_filename) {
            // Progress is left untouched once a cancel is pending.
            if ((m_bgWorker == null) || (!m_bgWorker.CancellationPending)) {
                string[] file_path = script_filename.Split('.');
                // Keeps the last two dot-separated parts, so A.B.Setup.xaml shows as Setup.xaml; a
                // name without a dot is shown whole.
                string file_name = (file_path.Length > 1) ? string.Format("{0}.{1}", file_path[file_path.Length - 2], file_path[file_path.Length - 1]) : file_path[file_path.Length - 1];
                App.Current.ProgressOverall.IncrementOperation(@"File: " + file_name);
                App.Current.ProgressSubItem.Clear();
            }
        }

        void SendProductScanPings(Db db) {
            // Product scan pings go out once per scan, in the NonReboot pass, one per distinct
            // product short name and category among scans whose status is not 2; a database error
            // ends the pings silently.
            if (Type == ScanType.NonReboot) {
                Sql<SdProdScanTbl> sql = new Sql<SdProdScanTbl>(db);
                sql.AddFieldKeyword(SdProdTbl.ShortName, SqlInst.Keyword.DISTINCT);
                sql.AddField(SdProdScanTbl.CategoryI);
                sql.Where.And(SdProdScanTbl.StatusI, SqlWhere.Operator.NotEqual, 2);
                sql.Join(SqlInst.JoinType.Inner, SdProdTbl.RowId, SdProdScanTbl.ProdRowIdFK);
                try {
                    foreach (System.Data.DataRow rec in sql.ExecuteRows(DbException.Throw.Always).Rows) {
                        ScanProduct.SendPing(this.ScanGuid, rec.ItemArray[0].ToString(), SdConvert.ChangeType<SdProdScanTbl.CategoryType>(rec.ItemArray[1]));
                    }
                } catch (DbException) {
                }
            }
        }

        private ICollection<SdProdScriptFile> GetScriptFilesToRun(Db db) {
            SqlInst.OrderBy ordering = SqlInst.OrderBy.Asc;
            SqlWhere where = new SqlWhere();
            where.And(SdProdScriptFileTbl.StatusI, SqlWhere.Operator.NotEqual, 2);
            // The Reboot pass takes files with Level above 0, highest first; the NonReboot pass
            // takes Level below 0 in ascending order; both skip status 2.
            if (Type == ScanType.Reboot) {
                where.And(SdProdScriptFileTbl.Level, SqlWhere.Operator.GreaterThan, 0);
                ordering = SqlInst.OrderBy.Desc;
            } else {
                where.And(SdProdScriptFileTbl.Level, SqlWhere.Operator.LessThan, 0);
            }

            return SdProdScriptFile.LookupList(db, where, ordering);
        }

        void OnDone() {
            if (this.Done != null)
                Done();
        }

        /// <summary>
        /// Sets every collected scan row to Success, storing both the status text key and the
        /// numeric status.
        /// </summary>
        void UpdateProductScans(Db db, HashSet<long> row_ids) {
            Sql<SdProdScanTbl> sql = new Sql<SdProdScanTbl>(db);
            sql.AddField(SdProdScanTbl.Status_LTHD, SdProdScanTbl.StatusType.Success.Append());
            sql.AddField(SdProdScanTbl.StatusI, (int)SdProdScanTbl.StatusType.Success);
            sql.Where.And(SdProdScanTbl.RowId, SqlWhere.Operator.In, SqlBase.EscapeValues(row_ids));
            sql.Update(DbException.Throw.Default);
        }

        void UpdateCanceledScans(Db db) {
            try {
                // Runs only when a cancel is pending: scans whose status is not 2 become Canceled,
                // and every script file whose status is not 2 goes back to WaitingToStart.
                if ((m_bgWorker != null) && (m_bgWorker.CancellationPending)) {
                    Sql<SdProdScanTbl> sql = new Sql<SdProdScanTbl>(db);
                    sql.AddField(SdProdScanTbl.Status_LTHD, SdProdScanTbl.StatusType.Canceled.Append());
                    sql.AddField(SdProdScanTbl.StatusI, (int)SdProdScanTbl.StatusType.Canceled);
                    sql.Where.And(SdProdScanTbl.StatusI, SqlWhere.Operator.NotEqual, 2);
                    sql.Update(DbException.Throw.Default);

                    Sql<SdProdScriptFileTbl> sql2 = new Sql<SdProdScriptFileTbl>(db);
                    sql2.AddField(SdProdScriptFileTbl.Status_LTHD, SdProdScanTbl.StatusType.WaitingToStart.Append());
                    sql2.AddField(SdProdScriptFileTbl.StatusI, (int)SdProdScanTbl.StatusType.WaitingToStart);
                    sql2.Where.And(SdProdScriptFileTbl.StatusI, SqlWhere.Operator.NotEqual, 2);
                    sql2.Update(DbException.Throw.Default);
                } 
            } catch { }
        }

        private enum ScanType {
            Reboot, 
            NonReboot
        }
    }
}
