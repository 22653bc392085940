/*
 * Runs a load point scan on a background worker and records the files it finds, with their hashes,
 * signature status and load point type, into the diagnostics database. The constructor only
 * subscribes to Created. That handler wires the worker's DoWork and RunWorkerCompleted events and
 * starts it. SmrScanLP then runs the steps enabled in the LP settings, checking the worker's
 * cancellation flag before each one, and writes a status, a grid view and the final result. Most
 * collection helpers open their own Db, wrap their writes in a transaction and use a
 * FileInfoCollector to add SmrLpFile rows. SmrScanLPDone unhooks the handlers, sends a stop ping
 * with the elapsed seconds and closes the view.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using ProgramType = Alvovio.Diag.Framework.Smr.ProgramType;
using Alvovio.Diag.Framework.Win.SMR;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using static Alvovio.Diag.Ui.GlobalSmr;
using System.Windows;
using static Alvovio.Diag.Ui.ViewModel;

namespace Alvovio.Diag.Ui.Net3
{
	internal class SMRUiScanningLpVM : SMRUiScanningViewModel, ISMRUiScanningVM
	{
		public override string Source
        {
            get { return "LPA"; }
        }

        public override string Title
        {
            get { return "  Alvovio Load Point Analysis"; }
        }

        /// <summary>
        /// Read from the home page button's LPAMainViewModel in the constructor; its IsSelected
        /// flags and ScanMoreList decide which optional steps SmrScanLP runs.
        /// </summary>
        private LpSettings _LpSettings = null;
		private List<SmrLpRegValue> _RegValueList = new List<SmrLpRegValue>();

        internal SMRUiScanningLpVM(SMRHomePageButton SMRHomePageButton)
            : base(SMRHomePageButton)
        {
            // The scan is not started here; it begins only when Created fires, so the view exists
            // before the worker reports progress.
            Created += SMRUiScanning_Created;

            // The button's ViewModel must be an LPAMainViewModel; otherwise the as-cast yields
            // null and reading LpSettings throws.
            _LpSettings = (_SMRHomePageButton.ViewModel as LPAMainViewModel).LpSettings;
        }

        private void SMRUiScanning_Created(object sender, object eventArgs)
        {
            App.Current.ProgressSubItem.Reset(Progress.ModeType.NonDeterminate, "Scanning Load Points");
            // Handlers are attached before RunWorkerAsync so that DoWork and RunWorkerCompleted
            // are in place when the worker starts.
            _SMRHomePageButton.GlobalSmr.SmrMessage += SmrMessage;
            _Bw.RunWorkerCompleted += SmrScanLPDone;
            // Cancellation must be enabled for CancelAsync to set CancellationPending, which every
            // step of SmrScanLP checks before it starts.
            _Bw.WorkerSupportsCancellation = true;
            _Bw.DoWork += SmrScanLP;
            _Bw.RunWorkerAsync();
        }

        internal override void SetScanCanceled()
        {
            (this._SMRHomePageButton.ViewModel as LPAMainViewModel).LPAUiViewModel.FinalResult = FinalResultType.ScanCanceled;
        }

        /// <summary>
        /// Runs on the worker thread. A cancel request stops nothing in the middle of a step; it
        /// takes effect at the next CancellationPending check, and any remaining steps are skipped.
        /// </summary>
        private void SmrScanLP(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The start ping uses a freshly requested scan guid; the completion handler reports
            // the stop ping against GlobalSmr.ScanGuid and the elapsed time since
            // GlobalSmr.StartTime.
            PingStart ping = new PingStart(SmrType.LoadPoint, _SMRHomePageButton.GlobalSmr.NewScanGuid());
            ObjectName source = new ObjectName();
            try
            {
                // Refreshes IsRepDbAvailable, which later decides whether the rep collection and
                // test run and which status is saved.
                _SMRHomePageButton.GlobalSmr.UpdateIsRepDbAvailable();

                if (_LpSettings.ScanLP.IsSelected && !_Bw.CancellationPending)
                {
                    ScanLP(source);
               }

                if (_LpSettings.ScanProgramFiles.IsSelected && !_Bw.CancellationPending)
                {
                    ScanProgramFilesDir();
                }

                if (_LpSettings.ScanAdditional.IsSelected && !_Bw.CancellationPending)
                {
                    ScanSpecified();
                }

                if (!_Bw.CancellationPending)
                {
                    // The autorun and registry steps do not depend on the settings and run
                    // whenever no cancel is pending.
                    CollectAutoRuns();
                }

                if (!_Bw.CancellationPending)
                {
                    new LpaRegistry().Collect(_SMRHomePageButton.GlobalSmr.SmrMessageList);
                }

                // Only when the home page checkbox is ticked: malware definition and application
                // control scans are enabled for LPA, then the script engine is started and the
                // menu buttons are enabled.
                if (!_Bw.CancellationPending && _SMRHomePageButton.IsCheckBoxChecked)
                {

                    using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
                    {
                        SdProdScan.EnableProductScans(db, SdProd.ProductShortName.LPA.ToString(), SdProdScanTbl.CategoryType.DefinitionsMalware);
                        SdProdScan.EnableProductScans(db, SdProd.ProductShortName.LPA.ToString(), SdProdScanTbl.CategoryType.ApplicationControl);
                    }
                    ScriptEngine.Current.Start(false);
                    SymHelpUi3.Current.MenuButtons.EnableAll();
                }

                if (_SMRHomePageButton.GlobalSmr.IsRepDbAvailable)
                {
                    if (!_Bw.CancellationPending) { new SmrLpRep().Collect(); }
                    if (!_Bw.CancellationPending) { new Os.SmrLpTest().Test(); }
                }

                if (!_Bw.CancellationPending)
                {
                    // The status is DetectionsSent when the rep database is available and
                    // SummaryReady otherwise; only DetectionsSent also sets the LP item filters.
                    Os.LpaStatus.StatusType status = _SMRHomePageButton.GlobalSmr.IsRepDbAvailable ? Os.LpaStatus.StatusType.DetectionsSent : Os.LpaStatus.StatusType.SummaryReady;
                    if (status == Os.LpaStatus.StatusType.DetectionsSent)
                    {
                        _SMRHomePageButton.GlobalSmr.SmrItemFilters.SetLpFilters();
                    }

                    new Os.LpaStatus().Save(status);

                    AddLpaViewerViews();
                    (_SMRHomePageButton.ViewModel as LPAMainViewModel).LPAUiViewModel.FinalResult = FinalResultType.ScanComplete;
                }
                else
                {
                    // Setting Cancel makes RunWorkerCompleted report Cancelled, which
                    // SmrScanLPDone uses to choose the UserCanceled ping and call SmrDone.
                    e.Cancel = true;
                    (_SMRHomePageButton.ViewModel as LPAMainViewModel).LPAUiViewModel.FinalResult = FinalResultType.ScanCanceled;
                }
            }
            catch (Exception exc)
            {
                // Any exception from a step ends the scan here. FinalResult is not set and
                // e.Cancel stays false, so the completion handler reports ScanComplete.
                new ExceptionCaught("LPA", exc);
            }
        }

        /// <summary>
        /// Writes a grid view definition named "LoadPoint_LT\\AllFiles_LT" that lists every
        /// recorded load point file together with its file, version, directory and process details.
        /// </summary>
        private void AddLpaViewerViews()
        {
			using (Db db = App.Current.Sdb.OpenDb(new ObjectName())) 
			{
				var sql = new Sql(db, SmrLpFileTbl.ToString());

                sql.AddFields(new Field[]
                              {
                                  SmrLpFileTbl.FileIdFK,
                                  SmrLpFileTbl.Score_LTH,
                                  SmrLpFileTbl.Status_LTHD,
                                  SmrLpFileTbl.SourceStatus_LTHD,
                                  SmrLpFileTbl.FileName_LTH,

                                  FsFiles.Extension_LTH,
                                  ProcessTbl.ProcessName_LTH,
                                  FsFiles.TimeModified_LTH,
                                  FsFiles.TimeCreated_LTH,
                                  FsFiles.Size_LTH,

                                  FsFileVersion.FileVersion_LTH,
                                  FsFileVersion.CompanyName_LTH,

                                  FsFiles.IsProtected_LTH,
                                  FsDirectories.Path_LTH,
                                  FsFiles.MD5_LTH,
                                  FsFiles.SHA256_LTH
                              });
                // Left joins keep every SmrLpFile row even when a file has no matching file,
                // version, directory or process row; such columns come back empty.
                sql.Join(Sql.JoinType.LeftJoin, FsFiles.UID, SmrLpFileTbl.FileIdFK);
				sql.Join(Sql.JoinType.LeftJoin, FsFileVersion.FileUIDFK, SmrLpFileTbl.FileIdFK);

                sql.Join(Sql.JoinType.LeftJoin, FsDirectories.UID, FsFiles.ParentDirectory_LTH);
                // Process names are reached through the process module table, so a file loaded by
                // several processes yields one row per process.
                sql.Join(Sql.JoinType.LeftJoin, ProcessModuleTbl.FileUidFK, SmrLpFileTbl.FileIdFK);
				sql.Join(Sql.JoinType.LeftJoin, ProcessTbl.ProcessID_LTH, ProcessModuleTbl.ProcessIDFK);

                // FileIdFK is selected so that it can be used for joins and row identity, but it
                // is listed as not displayed in the grid.
                new ScGridView(sql, new ObjectName(), "LoadPoint_LT\\AllFiles_LT", "SdvData.InsightGrid")
					{
                		Sql =
                		{
                			FieldsNotDisplayed = new List<string>(new[]
                		    {
                		        SmrLpFileTbl.FileIdFK.ToString()
                		    })
                		}
                	}.Write(db);
			}
		}

        /// <summary>
        /// Stores the found load points in GlobalSmr.SmrProgramList, then writes them, collects
        /// services and processes, and scans Windows folders, each step only while no cancel is
        /// pending.
        /// </summary>
        private void ScanLP(ObjectName source)
        {
            _SMRHomePageButton.GlobalSmr.SmrProgramList = _SMRHomePageButton.GlobalSmr.Smr.FindLoadpoints();

            if (!_Bw.CancellationPending) { WriteSmrList(_SMRHomePageButton.GlobalSmr.SmrProgramList, "FindLP"); }
            if (!_Bw.CancellationPending) { CollectServices(source); }
            if (!_Bw.CancellationPending) { CollectProcesses(source); }
            if (!_Bw.CancellationPending) { CollectWinDirs(); }
        }

		/// <summary>
		/// Program Files is scanned with all subdirectories; on amd64 the X86 Program Files folder
		/// is scanned as well.
		/// </summary>
		private void ScanProgramFilesDir()
        {
			using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
			{
				WinFolder winFolder = WinFolder.Lookup(db);
            	CollectWindowDir(winFolder.ProgramFiles, true);
            	if (App.Current.Architecture == SdOs.OsArchitecture.amd64 && !_Bw.CancellationPending)
				{
            	    CollectWindowDir(winFolder.ProgramFilesX86, true);
				}
			}
        }

		/// <summary>
		/// Handles each user-specified entry: a file is collected and hashed, and a directory is
		/// scanned without its subdirectories. Entries of any other type are skipped. The loop does
		/// not check for cancellation.
		/// </summary>
		private void ScanSpecified()
        {
			using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
			{
				var collector = new FileInfoCollector(db)
				{
					CollectOnlyExecutables = true,
					DisplayProgress = true
				};
				App.Current.ProgressSubItem.Reset(Progress.ModeType.NonDeterminate, "Collecting specified files");
				foreach (ScanMore scanMore in _LpSettings.ScanMoreList)
				{
					if (scanMore.Type == ScanMore.ScanMoreType.File)
					{
						CollectFile(collector, db, scanMore.Path);
					}
					else if (scanMore.Type == ScanMore.ScanMoreType.Directory)
					{
						ScanDirectory(db, collector, scanMore.Path);
					}
				}
			}
        }

        /// <summary>
        /// For each program that is not Invalid, the target file is recorded only if an MD5 can be
        /// computed for it and the collector returns a nonzero file id; SHA256 and signature status
        /// are then stored with it. The status argument is not read.
        /// </summary>
        private void WriteSmrList(SmrProgramList smrProgramList, string status)
        {
            var source = new ObjectName();
            using (Db db = App.Current.Sdb.OpenDb(source))
            {
                var collector = new FileInfoCollector(db);

                Sql.TransactionBegin(db);

                // The progress total is the program count converted to int; each entry advances it
                // once, including Invalid ones.
                App.Current.ProgressSubItem.Reset(Progress.ModeType.Determinate, "Writing Load Point Files", Convert.ToInt32(smrProgramList.Count));
                foreach (SmrProgram smrEntry in smrProgramList)
                {
                    App.Current.ProgressSubItem.Increment(smrEntry.Target);
                    if (smrEntry.Type != ProgramType.Invalid)
                    {
                        // Errors are swallowed per entry so that one unreadable target does not
                        // stop the remaining entries or skip TransactionEnd.
                        try
                        {
                            SmrFileTarget file = smrEntry.AsFileTarget();
                            string md5String = SpeSmrItem.ConvertHash(HashAlgorithm.MD5, file);
                            if (!String.IsNullOrEmpty(md5String))
                            {
                                long fileId = collector.CollectFileInfo(smrEntry.Target, SystemView.Native);
                                string fileName = System.IO.Path.GetFileName(smrEntry.Target);

                                // Insert/Update
                                if (fileId != 0)
                                {
                                    string sha256 = SpeSmrItem.ConvertHash(HashAlgorithm.SHA256, file);
                                    Framework.SigStatusType sigStatus = Framework.WinApi.VerifySig.CheckFile(smrEntry.Target);
                                    var smrLpFile = new SmrLpFile(fileId, fileName, smrEntry.Type);
                                    smrLpFile.Write(db);
                                    collector.UpdateCollectFile(fileId, md5String, sha256, sigStatus);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                Sql.TransactionEnd(db);
                
            }
        }

		/// <summary>
		/// The Windows, System, drivers and spool printer folders are scanned at their top level
		/// only, desktops and startup folders with subdirectories, then recycle bins; on amd64 the
		/// X86 system and drivers folders are added.
		/// </summary>
		private void CollectWinDirs()
        {
        	using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
        	{
				WinFolder winFolder = WinFolder.Lookup(db);
            	CollectWindowDir(winFolder.Windows, false);
            	CollectWindowDir(winFolder.System, false);
            	CollectWindowDir(System.IO.Path.Combine(winFolder.System, "drivers"), false);
            	CollectWindowDir(System.IO.Path.Combine(winFolder.System, @"spool\PRINTERS"), false);
            	CollectWindowDir(winFolder.Desktop, true);
            	CollectWindowDir(winFolder.DesktopCommon, true);
            	CollectWindowDir(winFolder.Startup, true);
            	CollectWindowDir(winFolder.StartupCommon, true);
            	CollectRecycler(winFolder.SystemDrive + "\\");
                if (App.Current.Architecture == SdOs.OsArchitecture.amd64)
				{
					CollectWindowDir(winFolder.SystemX86, false);
					CollectWindowDir(System.IO.Path.Combine(winFolder.SystemX86, "drivers"), false);
				}
        	}
        }

        /// <summary>
        /// Null or empty paths are skipped, and any error is swallowed so that one missing or
        /// inaccessible folder does not stop the folders after it.
        /// </summary>
        private void CollectWindowDir(string path, bool collectSubDirs)
        {
            try
            {
                if (!String.IsNullOrEmpty(path))
                {
                    ScanDirectory(path, collectSubDirs);
                }
            }
            catch (Exception)
            {
            }
        }
		
		/// <summary>
		/// Opens its own Db and transaction for one directory. The worker is passed to the
		/// collector, which the overload without a worker does not receive.
		/// </summary>
		private void ScanDirectory(string path, bool collectSubDirs = false)
		{
			using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
			{
				var collector = new FileInfoCollector(db)
				{
					CollectOnlyExecutables = true,
					DisplayProgress = true,
					BackgroundWorker = _Bw
				};
				App.Current.ProgressSubItem.Reset(Progress.ModeType.NonDeterminate, "Collecting directory files");
				Sql.TransactionBegin(db);
				ScanDirectory(db, collector, path, collectSubDirs);
				Sql.TransactionEnd(db);
			}
		}

		/// <summary>
		/// Collects either the single directory or the whole tree, then looks up the resulting
		/// directory record and hashes the files under it.
		/// </summary>
		private void ScanDirectory(Db db, FileInfoCollector collector, string path, bool collectSubDirs = false)
		{
			long directoryId;
			if (!collectSubDirs)
			{
				directoryId = collector.CollectAllFilesInDirectory(path, SystemView.Native);
			}
			else
			{
				directoryId = collector.CollectDirectoryTree(path, SystemView.Native);
			}
			DirectoryInfo dirInfo = DirectoryInfo.Lookup(db, directoryId);
			CollectDirHashes(db, collector, dirInfo, collectSubDirs);
		}

        /// <summary>
        /// Walks the stored directory records recursively and tags every file as Other. Each level
        /// resets the progress bar to its own file count, so progress reflects only the current
        /// directory.
        /// </summary>
        private void CollectDirHashes(Db db, FileInfoCollector collector, DirectoryInfo dirInfo, bool lookupSubDirs)
        {
            // GetFiles must return a List<FileInfo>; any other type makes the as-cast null and
            // Count throws.
            List<FileInfo> fileList = dirInfo.GetFiles(SystemView.Native) as List<FileInfo>;
            App.Current.ProgressSubItem.Reset(Progress.ModeType.Determinate, "Collecting directory file hashes", fileList.Count);
            foreach (FileInfo file in fileList)
            {
            	CollectFileHashes(collector, db, file, ProgramType.Other);
            }

            if (lookupSubDirs)
            {
                foreach (DirectoryInfo subDir in dirInfo.GetSubdirs(SystemView.Native) as List<DirectoryInfo>)
                {
                    CollectDirHashes(db, collector, subDir, lookupSubDirs);
                }
            }
        }

        private void SmrScanLPDone(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Unhooking both handlers keeps a later run of the shared worker from starting this
            // scan again or firing this handler twice.
            _Bw.RunWorkerCompleted -= SmrScanLPDone;
            _Bw.DoWork -= SmrScanLP;

            TimeSpan timeSpan = DateTime.Now.Subtract(_SMRHomePageButton.GlobalSmr.StartTime);
            App.Current.ProgressSubItem.Reset(Progress.ModeType.NonDeterminate, "Scanning your computer...");
            if (e.Cancelled) //user canceled
            {
                new PingStop(SmrType.LoadPoint, _SMRHomePageButton.GlobalSmr.ScanGuid, PingStop.StatusType.UserCanceled, timeSpan.TotalSeconds);
                // A cancelled scan also calls SmrDone before the view is closed; a completed scan
                // does not.
                SmrDone(null, null);
            }
            else
            {
                new PingStop(SmrType.LoadPoint, _SMRHomePageButton.GlobalSmr.ScanGuid, PingStop.StatusType.ScanComplete, timeSpan.TotalSeconds);
            }

            // In silent mode there is no window to close, so Close is called on the view model;
            // otherwise the Control must be a Window.
            if (IsSilentMode)
            {
                Close(this);
            }
            else
            {
                (Control as Window).Close();
            }
        }

        /// <summary>
        /// Replaces GlobalSmr.SmrProgramList with the suspicious program list; any error is
        /// swallowed and leaves the list unchanged.
        /// </summary>
        private void SmrScan(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                    _SMRHomePageButton.GlobalSmr.SmrProgramList = _SMRHomePageButton.GlobalSmr.Smr.FindSuspiciousPrograms();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ScProcessAll fills the process tables first. Each process and each module file is then
        /// read back and hashed with type DriverConfig, and both loops run inside one transaction.
        /// </summary>
        private void CollectProcesses(ObjectName source)
        {
            new ScProcessAll().DirectCmd(source);
			using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
			{
				var collector = new FileInfoCollector(db);
				Sql.TransactionBegin(db);
				var processList = TableRow<Process, ProcessTbl>.LookupList(db) as List<Process>;
				App.Current.ProgressSubItem.Reset(Progress.ModeType.Determinate, "Collecting process file hashes", processList.Count);
				foreach (Process process in processList)
				{
					CollectFileHashes(collector, db, process.FileId, ProgramType.DriverConfig);
				}
                var moduleList = TableRow<ProcessModule, ProcessModuleTbl>.LookupList(db) as List<ProcessModule>;
				App.Current.ProgressSubItem.Reset(Progress.ModeType.Determinate, "Collecting process module file hashes", moduleList.Count);
				foreach (ProcessModule module in moduleList)
				{
					CollectFileHashes(collector, db, module.FileId, ProgramType.DriverConfig);
				}
				Sql.TransactionEnd(db);
			}
        }

        /// <summary>
        /// ScServicesAll, given the worker, fills the service table. Each service file is then
        /// hashed as Driver or Service, and a cancel request stops the loop but still ends the
        /// transaction.
        /// </summary>
        private void CollectServices(ObjectName source)
        {
            new ScServicesAll(_Bw).DirectCmd(source);
			using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
			{
				var collector = new FileInfoCollector(db);
				Sql.TransactionBegin(db);
				var serviceList = TableRow<Service, ServiceTbl>.LookupList(db) as List<Service>;
				App.Current.ProgressSubItem.Reset(Progress.ModeType.Determinate, "Collecting service file hashes", serviceList.Count);
				foreach (Service service in serviceList)
				{
					if (_Bw.CancellationPending)
					{
						break;
					}
					var smrFileType = service.ServiceTypeBasic == ServiceTbl.ServiceTypeBasic.Driver ? ProgramType.Driver : ProgramType.Service;
                    CollectFileHashes(collector, db, service.FileId, smrFileType);
                }
				Sql.TransactionEnd(db);
			}
        }

		private void CollectFile(FileInfoCollector collector, Db db, string filePath)
        {
			long fileId = collector.CollectFileInfo(filePath, SystemView.Native);
			CollectFileHashes(collector, db, fileId, ProgramType.Other);
        }

		/// <summary>
		/// A file id of 0 means no file record exists. Progress is still advanced so that a
		/// determinate count set from the list length stays in step.
		/// </summary>
		private void CollectFileHashes(FileInfoCollector collector, Db db, long fileId, ProgramType smrFileType)
        {
            if (fileId != 0)	// null
			{
                FileInfo file = FileInfo.Lookup(db, fileId);
				CollectFileHashes(collector, db, file, smrFileType);
			}
			else
			{
				App.Current.ProgressSubItem.Increment("File not found");
			}
        }

		/// <summary>
		/// Progress advances before the presence check, so absent files are counted too. Only
		/// present files get signature, MD5 and SHA256 values and an SmrLpFile row.
		/// </summary>
		private void CollectFileHashes(FileInfoCollector collector, Db db, FileInfo file, ProgramType smrFileType)
        {
        	App.Current.ProgressSubItem.Increment(file.NativePath);
            if (file.IsPresent())
            {
                collector.CollectFileValidSig(file);
                collector.CollectFileHash(file, FileInfoCollector.HashType.Md5);
                collector.CollectFileHash(file, FileInfoCollector.HashType.Sha256);
                var smrLpFile = new SmrLpFile(file.UID, file.Name, smrFileType);
                smrLpFile.Write(db);
            }
        }

        /// <summary>
        /// Looks in three recycle bin folder names under the system drive and scans each directory
        /// found at its top level, each with its own Db and transaction.
        /// </summary>
        private void CollectRecycler(string systemDrive)
		{
			List<string> dirList = new ChkRecycler().CollectDirs(System.IO.Path.Combine(systemDrive, "RECYCLED"));
			dirList.AddRange(new ChkRecycler().CollectDirs(System.IO.Path.Combine(systemDrive, "Recycler")));
			dirList.AddRange(new ChkRecycler().CollectDirs(System.IO.Path.Combine(systemDrive, "$Recycle.Bin")));

            foreach (string dir in dirList)
            {
                ScanDirectory(dir);
            }
        }
        /// <summary>
        /// Checks each drive row whose FormatI equals 1 for an autorun.inf at its root. Present
        /// files are marked FoundProblem and missing ones Checked, and all results are written
        /// together in one transaction.
        /// </summary>
        private void CollectAutoRuns()
		{
			using (Db db = App.Current.Sdb.OpenDb(new Framework.ObjectName()))
			{
				Sql.TransactionBegin(db);
                var collector = new FileInfoCollector(db);
                collector.DisplayProgress = true;
				var sqlWhere = new Framework.SqlWhere();
				sqlWhere.And<int>(FsDriveTbl.FormatI, SqlWhere.Operator.Equal, 1);
				var driveList = Framework.TableRow<FsDrive, FsDriveTbl>.LookupList(db, sqlWhere) as List<FsDrive>;
				App.Current.ProgressSubItem.Reset(Framework.Progress.ModeType.Determinate, "Collecting Drive:\\autorun.inf", driveList.Count);
				var autoRuns = new AutoRuns();
				foreach (FsDrive drive in driveList)
				{
					var autoRun = new Os.AutoRun();
					autoRun.Drive = drive.Name;
					autoRun.DriveType = drive.DriveTypeStr;
					string path = System.IO.Path.Combine(drive.Name, "autorun.inf");
					App.Current.ProgressSubItem.Increment(path);
					// The file is collected as binary content, and its returned file id is used
					// below to decide presence.
					var textFileCol = new Os.TextFileCollector(path, SystemView.Native, FsFiles.FormatType.Binary);
					autoRun.FileId = textFileCol.Collect(db, collector);
					var fileInfo = Os.FileInfo.Lookup(db, autoRun.FileId);
					if (fileInfo.IsPresent())
					{
						autoRun.Status = SdRptTbl.StatusType.FoundProblem;
						autoRun.Message = "autorun.inf is present";
					}
					else
					{
						autoRun.Status = SdRptTbl.StatusType.Checked;
						autoRun.Message = "autorun.inf is not present";
					}
					autoRuns.AutoRunList.Add(autoRun);
				}
				autoRuns.Write(db);
				Sql.TransactionEnd(db);
			}
        }
    }
}
