/*
 * Takes a snapshot of running processes into ProcessTbl, along with their modules and threads,
 * inside one database transaction that Run opens and closes. Run lists the processes, keeps those
 * matching ProcessList, and passes each to WriteProcess. WriteProcess reads every property through
 * getters that catch all exceptions and fall back to zero, empty, false or default values, so one
 * unreadable property never loses the row. On a 64-bit OS, native processes are queued in
 * _PidDataList and finished later by RunNativeApiServer, which updates their rows, adds module
 * rows and collects minidumps for processes under registered folders.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics;
using System.Security.Principal;
using System.ComponentModel;

using Alvovio.Diag.Framework;
using NA = Alvovio.Diag.Framework.NativeApi;
using Alvovio.Diag.Tables;
using Process = System.Diagnostics.Process;

namespace Alvovio.Diag.Os {
    public class ScProcessAll : Collector {
        /// <summary>
        /// Keys for the typed getters below. Each getter switches on its key inside a catch-all, so
        /// a member added here without a matching case silently returns the getter's fallback
        /// value.
        /// </summary>
        private enum ProcessStr { Name, MainWindowTitle }
        private enum ProcessInt {
            Id, HandleCount, MaxWorkingSet, MinWorkingSet, ProcessorAffinity, 
            SessionId, ThreadCount, ModuleCount
        }
        private enum ProcessBool { UIResponding }
        private enum ProcessLong {
            NonpagedSystemMemorySize,
            PagedMemorySize,
            PagedSystemMemorySize,
            PeakPagedMemorySize,
            PeakVirtualMemorySize,
            PeakWorkingSet,
            PrivateMemorySize,
            VirtualMemorySize,
            WorkingSet,
            /// <summary>
            /// Stored as whole seconds. GetProcessLong rounds TotalSeconds with Convert.ToInt64,
            /// which rounds ties to even: 2.5 s becomes 2 and 3.5 s becomes 4.
            /// </summary>
            TotalProcessorTimeSecs,
            PrivilegedProcessorTimeSecs,
            UserProcessorTimeSecs
        }
        private enum ProcessDateTime { StartTime }
        /// <summary>
        /// Shared by all instances. AddMinidumpPath fills it and nothing here clears it, so folders
        /// added in earlier calls stay active for later runs.
        /// </summary>
        private static List<string> MinidumpPaths = new List<string>();
        /// <summary>
        /// Static, so once any Run has written the views, later Run calls on any instance skip
        /// WriteViews.
        /// </summary>
        private static bool _IsViewsWritten = false;
        /// <summary>
        /// Ids of processes that GetProcessFile marked as 64-bit. RunNativeApiServer sends them to
        /// the native command to read their image and module paths.
        /// </summary>
        private List<int> _PidDataList = new List<int>();
        /// <summary>
        /// Created at the start of each Run against Db. CollectFileInfo returns the file ids that
        /// are stored as foreign keys in process and module rows.
        /// </summary>
        private FileInfoCollector _DcFile;
        /// <summary>
        /// Static de-duplication set keyed and valued by pid. A pid recorded by any earlier Run is
        /// skipped until the cancel handler clears the set.
        /// </summary>
        private static Dictionary<Int32, Int32> _CollectedProcessId = 
            new Dictionary<Int32, Int32>();
        /// <summary>
        /// Rebuilt on every Run. It collects the 32-bit processes in WriteProcess and the 64-bit
        /// ones in RunNativeApiServer, which then passes the whole batch to the minidump command.
        /// </summary>
        private NA.Cmd.CollectMinidumps.MinidumpParams dumps;

        /// <summary>
        /// Resolves the path through the views in db into two native forms and stores both. A
        /// process image then matches the folder whichever form its recorded path uses.
        /// </summary>
        public static void AddMinidumpPath(Db db, string path)
        {
            string nativePath;
            string nativePathCidOrSymbolic;
            FileInfoCollector.GetNativePathsFromViews(db, path, out nativePath,
                out nativePathCidOrSymbolic);
            MinidumpPaths.Add(nativePath);
            MinidumpPaths.Add(nativePathCidOrSymbolic);
        }

        /// <summary>
        /// An empty list acts as "no filter": IsProcessInList then accepts every process.
        /// </summary>
        public ScProcessAll() {
            ProcessList = new List<ScProcess>();
        }

        /// <summary>
        /// Name filter applied in Run. Names are compared to Process.ProcessName ordinally and
        /// ignoring case.
        /// </summary>
        public List<ScProcess> ProcessList { get; set; }

        public override SdCmdTbl.Status Run() {
            // Stays indeterminate until the filtered count is known, then switches to determinate
            // below.
            App.Current.ProgressSubItem.Reset(Progress.ModeType.Indeterminate, 
                @"Collecting process information", 100);

            dumps = new NA.Cmd.CollectMinidumps.MinidumpParams();
            // TEMP may be unset. In that case the minidump step in RunNativeApiServer is skipped,
            // because it requires a non-empty tempdir.
            dumps.tempdir = Environment.GetEnvironmentVariable("TEMP");
            dumps.processes = new List<Alvovio.Diag.Framework.NativeApi.Cmd.CollectMinidumps.ProcessId>();
            
            // The transaction is ended after the views are written, and also in the cancel handler
            // before the exception is rethrown.
            Sql.TransactionBegin(Db);

            _DcFile = new FileInfoCollector(Db);
            try {
                // A point-in-time snapshot. Processes can exit while they are being read, which is
                // why every property read below is wrapped in a catch.
                Process[] processes = Process.GetProcesses();
                List<Process> list = new List<Process>();
                foreach (Process p in processes) {
                    if (IsProcessInList(p, ProcessList)) {
                        list.Add(p);
                    }
                }
                if (list.Count > 0) {
                    App.Current.ProgressSubItem.Reset(Progress.ModeType.Determinate,
                        @"Collecting process information", list.Count);
                    foreach (Process ob in list) {
                        // Checked once per process, so cancellation takes effect between rows
                        // rather than partway through one.
                        CheckForCancel();
                        WriteProcess(ob);
                    }
                    // The native step is needed only when 64-bit ids are pending or minidumps are
                    // queued.
                    if (_PidDataList.Count > 0 || dumps.processes.Count > 0) {
                        RunNativeApiServer();
                    }
                }

                // Runs even when no process matched, so the grid views exist either way.
                WriteViews();
            } catch (OperationCanceledException) {
                // If ScProcessAll is canceled clear the process tables so that
                // views won't trigger errors if user browses around.
                ClearProcessTables();
                // Clearing the static set means a later Run collects every pid again instead of
                // skipping those seen before the cancel.
                _CollectedProcessId.Clear();
                Sql.TransactionEnd(Db);
                throw;
            }
            
            Sql.TransactionEnd(Db);
            return SdCmdTbl.Status.Collected;
        }

        /// <summary>
        /// Deletes all rows in the process, module and thread tables, not only the rows written by
        /// this run.
        /// </summary>
        private void ClearProcessTables() {
            new Sql<ProcessTbl>(Db).Delete();
            new Sql<ProcessModuleTbl>(Db).Delete();
            new Sql<ProcessThreadTbl>(Db).Delete();
        }

        /// <summary>
        /// Accepts every process when the list is null or empty. Otherwise the process must match
        /// an entry's Name ordinally, ignoring case: "notepad" matches a process named "NOTEPAD".
        /// If reading the name or comparing throws, the catch falls through and the process is
        /// included.
        /// </summary>
        private bool IsProcessInList(Process process, 
                List<ScProcess> processList) {
            if (null != processList && 0 < processList.Count) {
                try {
                    return (null != processList.Find(p => 
                        p.Name.Equals(process.ProcessName,
                        StringComparison.OrdinalIgnoreCase)));
                } catch (Exception) { }
            }
            // If the list form such as loadedmodules, with no process name
            // will collect all processes
            return true;
        }

        /// <summary>
        /// Returns true only when IsWow64Process succeeds and reports no WOW64 emulation. Any
        /// failure, such as being denied access to Handle, returns false, and the caller then tries
        /// the ordinary main-module path.
        /// </summary>
        private bool IsNativeProcess(Process process) {
	        try {
                bool iswow64 = false;
                if (Alvovio.Diag.Framework.WinApi.Process.IsWow64Process(process.Handle, ref iswow64)) {
                    return (!iswow64);
                }
            } catch { }
            return false;
        }
	
        /// <summary>
        /// Writes one ProcessTbl row, then the process's module and thread rows, and may queue it
        /// for a minidump. Every read has a fallback, so a row is inserted even for a process that
        /// exited midway.
        /// </summary>
        private void WriteProcess(Process process) {
            int procid = 0;
            int bit = 0;
            bool check_64 = (App.Current.Architecture == 
                SdOs.OsArchitecture.Bit64);

            try {
                App.Current.ProgressSubItem.Increment(process.ProcessName);
            } catch (Exception) { }

            Sql<ProcessTbl> sql = new Sql<ProcessTbl>(Db);
            
            // If Id cannot be read this is 0. The first such process is recorded under pid 0, and
            // any later one that also fails is skipped as a duplicate.
            procid = GetProcessInt(ProcessInt.Id, process);
            try {
                // A repeated pid returns before any row is written.
                if (_CollectedProcessId.ContainsKey(procid)) {
                    return;
                }
            } catch (Exception) { }
            // Recorded before the row is built, so the pid counts as collected even if a later
            // step throws.
            _CollectedProcessId.Add(procid, procid);

            string prname = GetProcessStr(ProcessStr.Name, process);
            // True only on a 64-bit OS for a non-WOW64 process. Such a process skips the module
            // count and main-module read, and RunNativeApiServer fills both in later.
            bool shortList64Process = check_64 && IsNativeProcess(process);

            sql.AddField(ProcessTbl.ProcessID_LTH, procid);
            sql.AddField(ProcessTbl.ProcessName_LTH, prname);
            sql.AddField(ProcessTbl.MainWindowTitle_LTH,
                GetProcessStr(ProcessStr.MainWindowTitle, process));
            // The priority is stored both as its numeric value and as its name. Both fall back to
            // Normal when the process denies access.
            sql.AddField(ProcessTbl.PriorityClassI, (int) GetPriorityClass(process));
            sql.AddField(ProcessTbl.PriorityClass_LTHD,
                GetPriorityClass(process).ToString());
            sql.AddField(ProcessTbl.HandleCount_LTH,
                GetProcessInt(ProcessInt.HandleCount, process));
            // Left unset for native 64-bit processes. RunNativeApiServer later writes the module
            // count from the native module list.
            if (!shortList64Process) {
                sql.AddField(ProcessTbl.ModuleCount_LTH,
                    GetProcessInt(ProcessInt.ModuleCount, process));
            }
            sql.AddField(ProcessTbl.ThreadCount_LTH,
                GetProcessInt(ProcessInt.ThreadCount, process));
            sql.AddField(ProcessTbl.MaxWorkingSet_LTH,
                GetProcessInt(ProcessInt.MaxWorkingSet, process));
            sql.AddField(ProcessTbl.MinWorkingSet_LTH,
                GetProcessInt(ProcessInt.MinWorkingSet, process));
            sql.AddField(ProcessTbl.NonpagedSystemMemorySize64_LTH,
                GetProcessLong(ProcessLong.NonpagedSystemMemorySize, process));
            sql.AddField(ProcessTbl.PagedMemorySize64_LTH,
                GetProcessLong(ProcessLong.PagedMemorySize, process));
            sql.AddField(ProcessTbl.PagedSystemMemorySize64_LTH,
                GetProcessLong(ProcessLong.PagedSystemMemorySize, process));
            sql.AddField(ProcessTbl.PeakPagedMemorySize64_LTH,
                GetProcessLong(ProcessLong.PeakPagedMemorySize, process));
            sql.AddField(ProcessTbl.PeakVirtualMemorySize64_LTH,
                GetProcessLong(ProcessLong.PeakVirtualMemorySize, process));
            sql.AddField(ProcessTbl.PeakWorkingSet64_LTH,
                GetProcessLong(ProcessLong.PeakWorkingSet, process));
            sql.AddField(ProcessTbl.PrivateMemorySize64_LTH,
                GetProcessLong(ProcessLong.PrivateMemorySize, process));
            sql.AddField(ProcessTbl.VirtualMemorySize64_LTH,
                GetProcessLong(ProcessLong.VirtualMemorySize, process));
            sql.AddField(ProcessTbl.WorkingSet64_LTH,
                GetProcessLong(ProcessLong.WorkingSet, process));
            // Stored twice: as the raw mask and as a one-based CPU list from ProcessorAffinityStr.
            sql.AddField(ProcessTbl.ProcessorAffinityI,
                GetProcessInt(ProcessInt.ProcessorAffinity, process));
            sql.AddField(ProcessTbl.ProcessorAffinity_LTH,
                ProcessorAffinityStr(process));
            sql.AddField(ProcessTbl.UIResponding_LTH,
                GetProcessBool(ProcessBool.UIResponding, process));
            sql.AddField(ProcessTbl.SessionId_LTH,
                GetProcessInt(ProcessInt.SessionId, process));
            sql.AddField(ProcessTbl.StartTime_LTH,
                GetProcessDateTime(ProcessDateTime.StartTime, process));
            sql.AddField(ProcessTbl.TotalProcessorTimeSecs_LTH,
                GetProcessLong(ProcessLong.TotalProcessorTimeSecs, process));
            sql.AddField(ProcessTbl.PrivilegedProcessorTimeSecs_LTH,
                GetProcessLong(ProcessLong.PrivilegedProcessorTimeSecs, process));
            sql.AddField(ProcessTbl.UserProcessorTimeSecs_LTH,
                GetProcessLong(ProcessLong.UserProcessorTimeSecs, process));
            // Adds FileIdFK and Bit_LTH where they can be found and returns 32, 64, or 0 on
            // failure. The return value decides whether the process is queued for a dump below.
            bit = GetProcessFile(sql, process, shortList64Process);
            sql.Insert();

            // The id returned here is what the minidump folder check uses.
            long uid_id = ProcessModule.Write(Db, _DcFile, process, procid, bit, WorkerThread);
            ProcessThread.Write(Db, process, procid, WorkerThread);
            // 64-bit processes are queued for dumps in RunNativeApiServer instead, flagged
            // is_64bit true. Here only bit values 32 or 0 queue a process, flagged is_64bit false.
            if (64 != bit) {
                if (IsProcessInMinidumpList(uid_id)) {
                    CheckForCancel();
                    NA.Cmd.CollectMinidumps.ProcessId pid =
                        new NA.Cmd.CollectMinidumps.ProcessId();
                    pid.id = procid;
                    pid.is_64bit = false;
                    pid.name = prname;
                    dumps.processes.Add(pid);
                }
            }
        }

        /// <summary>
        /// Looks up the file record and tests whether its native path lies under a registered
        /// folder. The added backslash makes "C:\App" match "C:\App\x.exe" but not "C:\Apps\x.exe".
        /// The test is case-sensitive, and any failure, such as a missing record or a null path,
        /// returns false.
        /// </summary>
        private bool IsProcessInMinidumpList(Int64 uid) {
            FileInfo fileInfo;
            string nativePath;
            try {
                fileInfo = FileInfo.Lookup(Db, uid);
                nativePath = fileInfo.NativePath;
                foreach (string path in MinidumpPaths) {
                    if (nativePath.StartsWith(path + "\\")) {
                        return true;
                    }
                }
            } catch {
            }
            return false;
        }

        /// <summary>
        /// Returns String.Empty on any failure. An empty MainWindowTitle therefore also hides the
        /// process from the Applications view.
        /// </summary>
        private string GetProcessStr(ProcessStr processStr, Process process) {
            try {
                switch (processStr) {
                    case ProcessStr.Name: return process.ProcessName;
                    case ProcessStr.MainWindowTitle: return process.MainWindowTitle;
                }
            } catch (Exception) { }
            return String.Empty;
        }

        private DateTime GetProcessDateTime(ProcessDateTime processDateTime,
                Process process) {
            try {
                switch (processDateTime) {
                    case ProcessDateTime.StartTime: return process.StartTime;
                }
            } catch (Exception) { }
            // DateTime.MinValue marks a start time that could not be read.
            return default(DateTime);
        }
        
        private bool GetProcessBool(ProcessBool processBool, Process process) {
            try {
                switch (processBool) {
                    case ProcessBool.UIResponding: return process.Responding;
                }
            } catch (Exception) { }
            return false;
        }
        
        /// <summary>
        /// Returns 0 on failure. On a 64-bit runtime, IntPtr.ToInt32 throws OverflowException for
        /// values beyond the Int32 range, and Modules can throw for a process of the other bitness.
        /// Both cases yield 0.
        /// </summary>
        private int GetProcessInt(ProcessInt processInt, Process process) {
            try {
                switch (processInt) {
                    case ProcessInt.HandleCount: return process.HandleCount;
                    case ProcessInt.Id: return process.Id;
                    case ProcessInt.MaxWorkingSet: return process.MaxWorkingSet.ToInt32();
                    case ProcessInt.MinWorkingSet: return process.MinWorkingSet.ToInt32();
                    case ProcessInt.ProcessorAffinity: return process.ProcessorAffinity.ToInt32();
                    case ProcessInt.SessionId: return process.SessionId;
                    case ProcessInt.ModuleCount: return process.Modules.Count;
                    case ProcessInt.ThreadCount: return process.Threads.Count;
                }
            } catch (Exception) { }
            return 0;
        }
        
        /// <summary>
        /// Memory values use the 64-bit Process properties. Any failure returns 0.
        /// </summary>
        private long GetProcessLong(ProcessLong processLong, Process process) {
            try {
                switch (processLong) {
                    case ProcessLong.NonpagedSystemMemorySize: return process.NonpagedSystemMemorySize64;
                    case ProcessLong.PagedMemorySize: return  process.PagedMemorySize64;
                    case ProcessLong.PagedSystemMemorySize: return  process.PagedSystemMemorySize64;
                    case ProcessLong.PeakPagedMemorySize: return  process.PeakPagedMemorySize64;
                    case ProcessLong.PeakVirtualMemorySize: return  process.PeakVirtualMemorySize64;
                    case ProcessLong.PeakWorkingSet: return  process.PeakWorkingSet64;
                    case ProcessLong.PrivateMemorySize: return  process.PrivateMemorySize64;
                    case ProcessLong.VirtualMemorySize: return  process.VirtualMemorySize64;
                    case ProcessLong.WorkingSet: return  process.WorkingSet64;

                    case ProcessLong.TotalProcessorTimeSecs: {
                            TimeSpan ts = process.TotalProcessorTime;
                            return Convert.ToInt64(ts.TotalSeconds);
                        }
                    case ProcessLong.UserProcessorTimeSecs: {
                            TimeSpan ts = process.UserProcessorTime;
                            return Convert.ToInt64(ts.TotalSeconds);
                        }
                    case ProcessLong.PrivilegedProcessorTimeSecs: {
                            TimeSpan ts = process.PrivilegedProcessorTime;
                            return Convert.ToInt64(ts.TotalSeconds);
                        }
                }
            } catch (Exception) { }
            return 0;
        }

        /// <summary>
        /// The inner try reads MainModule only for processes not flagged native 64-bit. A
        /// Win32Exception there falls through to the architecture check. On a 64-bit OS the process
        /// is marked 64 and its pid queued for RunNativeApiServer. On a 32-bit OS it is marked 32
        /// with no FileIdFK. Any other exception, for example from an exited process, returns 0 and
        /// leaves Bit_LTH unset.
        /// </summary>
        private int GetProcessFile(Sql<ProcessTbl> sql, Process process,
            bool is64bit_process) {
            try {
                try {
                    if (!is64bit_process) {
                        System.Diagnostics.ProcessModule procmain = process.MainModule;
                        long fileId_FK = _DcFile.CollectFileInfo(
                            procmain.FileName, SystemView.SystemDrive);
                        sql.AddField(ProcessTbl.FileIdFK, fileId_FK);
                        // Bit 32 here means the main module was readable from this process.
                        sql.AddField(ProcessTbl.Bit_LTH, 32);
                        return 32;
                    }
                } catch (Win32Exception) {
                    // Accessing a 64bit MainModule property results in this exception.
                    // Process is a 64bit process but we are running as a 32bit
                    // process we should collect 64bit process information
                }
                if (App.Current.Architecture == SdOs.OsArchitecture.Bit64) {
                    sql.AddField(ProcessTbl.Bit_LTH, 64);
                    _PidDataList.Add(GetProcessInt(ProcessInt.Id, process));
                    return 64;
                } else {
                    sql.AddField(ProcessTbl.Bit_LTH, 32);
                    return 32;
                }
            } catch (Exception) { }
            return 0;
        }

        /// <summary>
        /// Reading PriorityClass needs access to the process handle. Any failure reports Normal.
        /// </summary>
        private System.Diagnostics.ProcessPriorityClass GetPriorityClass(Process process) {
            try {
                return process.PriorityClass;
            } catch (Exception) { }
            return System.Diagnostics.ProcessPriorityClass.Normal;
        }

        /// <summary>
        /// Builds a one-based, comma-separated list of set affinity bits. The loop tests l = 1, 2,
        /// 4 and so on while l &lt; 0x07FFFFFF, so only bits 0 through 26 (CPUs 1 to 27) are
        /// checked. A mask of 11 (binary 1011) gives "1, 2, 4".
        /// </summary>
        private string ProcessorAffinityStr(Process process) {
            StringBuilder str = new StringBuilder();
            int affinity = GetProcessInt(ProcessInt.ProcessorAffinity, process);
            int i = 1;
            for (int l=1; l < 0x07FFFFFF; l *= 2) {
                if (0 != (affinity & l)) {
                    if (str.Length > 0) str.Append(", ");
                    str.Append(i.ToString());
                }
                i++;
            }
            return str.ToString();
        }

        /// <summary>
        /// Writes the grid definitions once per static flag: applications, processes, then the
        /// module and thread views.
        /// </summary>
        private void WriteViews () {
            if (!_IsViewsWritten) {
                WriteViewApps();
                WriteViewProcesses();
                ProcessModule.WriteViewModules(Db);
                ProcessThread.WriteViewThreads(Db);
                _IsViewsWritten = true;
            }
        }
        
        /// <summary>
        /// The full process grid. It shows every stored column plus the main-image file columns
        /// joined through FileIdFK.
        /// </summary>
        private void WriteViewProcesses () {
            Sql sql = new Sql(Db, ProcessTbl.ToString());
            sql.AddFields(
                ProcessTbl.ProcessID_LTH,
                ProcessTbl.ProcessName_LTH,
                ProcessTbl.Bit_LTH,
                ProcessTbl.PriorityClass_LTHD,
                ProcessTbl.VirtualMemorySize64_LTH,
                ProcessTbl.PagedMemorySize64_LTH,
                ProcessTbl.PagedSystemMemorySize64_LTH,
                ProcessTbl.NonpagedSystemMemorySize64_LTH,
                ProcessTbl.PrivateMemorySize64_LTH,
                ProcessTbl.PeakVirtualMemorySize64_LTH,
                ProcessTbl.PeakPagedMemorySize64_LTH,
                ProcessTbl.ThreadCount_LTH,
                ProcessTbl.HandleCount_LTH,
                ProcessTbl.ModuleCount_LTH,
                ProcessTbl.StartTime_LTH,
                ProcessTbl.TotalProcessorTimeSecs_LTH,
                ProcessTbl.PrivilegedProcessorTimeSecs_LTH,
                ProcessTbl.UserProcessorTimeSecs_LTH,
                ProcessTbl.UIResponding_LTH,
                ProcessTbl.ProcessorAffinity_LTH,
                ProcessTbl.SessionId_LTH
                );
            FsFiles.DisplayFileColumns(sql, ProcessTbl.FileIdFK, false);
            new ScGridView(sql, new ObjectName(this), @"Os_LT\Processes_LT\Processes_LT")
                .Write(Db);
        }

        /// <summary>
        /// Leading columns shared by every process sub-view. It is internal static so other classes
        /// can reuse the same order.
        /// </summary>
        internal static Field[] ProcessFirstFields() {
            return new Field[] {
                    ProcessTbl.Bit_LTH,
                    ProcessTbl.ProcessID_LTH,
                    ProcessTbl.ProcessName_LTH,
                    };
        }

        /// <summary>
        /// Shows only rows with a non-empty window title, which includes rows where the title read
        /// failed and fell back to empty.
        /// </summary>
        private void WriteViewApps () {
            Sql sql = new Sql(Db, ProcessTbl.ToString());
            sql.AddFields(ProcessFirstFields());
            sql.AddFields(ProcessTbl.MainWindowTitle_LTH);
            FsFiles.DisplayFileColumns(sql, ProcessTbl.FileIdFK, false);
            sql.Where.And(ProcessTbl.MainWindowTitle_LTH,
                SqlWhere.Operator.NotEqualTo, "");
            new ScGridView(sql, new ObjectName(this), @"Os_LT\Processes_LT\Applications_LT")
                .Write(Db);
        }
        
        /// <summary>
        /// Each of these sub-views combines the shared leading columns with one column group under
        /// the Processes_LT node, and passes true to DisplayFileColumns.
        /// </summary>
        private void WriteViewName () {
            Sql sql = new Sql(Db, ProcessTbl.ToString());
            sql.AddFields(ProcessFirstFields());
            FsFiles.DisplayFileColumns(sql, ProcessTbl.FileIdFK, true);
            new ScGridView(sql, new ObjectName(this), @"Os_LT\Processes_LT\Processes_LT\Name_LT")
                .Write(Db);
        }
        
        private void WriteViewTime () {
            Sql sql = new Sql(Db, ProcessTbl.ToString());
            sql.AddFields(ProcessFirstFields());
            sql.AddFields(
                ProcessTbl.StartTime_LTH,
                ProcessTbl.TotalProcessorTimeSecs_LTH,
                ProcessTbl.PrivilegedProcessorTimeSecs_LTH,
                ProcessTbl.UserProcessorTimeSecs_LTH
            );
            FsFiles.DisplayFileColumns(sql, ProcessTbl.FileIdFK, true);
            new ScGridView(sql, new ObjectName(this), @"Os_LT\Processes_LT\Processes_LT\Time_LT")
                .Write(Db);
        }
        
        private void WriteViewMemory () {
            Sql sql = new Sql(Db, ProcessTbl.ToString());
            sql.AddFields(ProcessFirstFields());
            sql.AddFields(
                ProcessTbl.NonpagedSystemMemorySize64_LTH,
                ProcessTbl.PagedMemorySize64_LTH,
                ProcessTbl.PagedSystemMemorySize64_LTH,
                ProcessTbl.PeakPagedMemorySize64_LTH,
                ProcessTbl.PeakVirtualMemorySize64_LTH,
                ProcessTbl.PrivateMemorySize64_LTH,
                ProcessTbl.VirtualMemorySize64_LTH
            );
            FsFiles.DisplayFileColumns(sql, ProcessTbl.FileIdFK, true);
            new ScGridView(sql, new ObjectName(this), @"Os_LT\Processes_LT\Processes_LT\Memory_LT")
                .Write(Db);
        }
        
        private void WriteViewOther () {
            Sql sql = new Sql(Db, ProcessTbl.ToString());
            sql.AddFields(ProcessFirstFields());
            sql.AddFields(
                ProcessTbl.PriorityClass_LTHD,
                ProcessTbl.ProcessorAffinity_LTH,
                ProcessTbl.UIResponding_LTH,
                ProcessTbl.SessionId_LTH
            );
            FsFiles.DisplayFileColumns(sql, ProcessTbl.FileIdFK, true);
            new ScGridView(sql, new ObjectName(this), @"Os_LT\Processes_LT\Processes_LT\Other_LT")
                .Write(Db);
        }
        
        private void WriteViewCount () {
            Sql sql = new Sql(Db, ProcessTbl.ToString());
            sql.AddFields(ProcessFirstFields());
            sql.AddFields(
                ProcessTbl.ThreadCount_LTH,
                ProcessTbl.HandleCount_LTH,
                ProcessTbl.ModuleCount_LTH
            );
            FsFiles.DisplayFileColumns(sql, ProcessTbl.FileIdFK, true);
            new ScGridView(sql, new ObjectName(this), @"Os_LT\Processes_LT\Processes_LT\Counts_LT")
                .Write(Db);
        }

        /// <summary>
        /// Runs its body once: the loop's finally sets done, and any non-cancel exception breaks
        /// out, abandoning whatever native work remains. Cancellation is rethrown to Run's handler.
        /// </summary>
        private void RunNativeApiServer() {
            try {
                App.Current.ProgressSubItem.Reset(Progress.ModeType.Indeterminate, 
                    "Collecting 64-bit process information");
            } catch { }
            long dumpFileUid = 0;
            for (bool done=false; !done;) {
                try {
                    List<NA.Cmd.GetOsProcess64.ProcInfo> procList = new List<NA.Cmd.GetOsProcess64.ProcInfo>();
                    // With no 64-bit ids, procList stays empty, so only the minidump half does any
                    // work.
                    if (_PidDataList.Count > 0) {
                        ((NA.NativeApiCmd) new NA.Cmd.GetOsProcess64()).Run(_PidDataList, out procList, 30000);
                    }
                    App.Current.ProgressSubItem.Reset(Progress.ModeType.Determinate, 
                        "Collecting 64-bit process information", procList.Count);
                    foreach (NA.Cmd.GetOsProcess64.ProcInfo proc in procList) {
                        try {
                            App.Current.ProgressSubItem.Increment(
                                System.IO.Path.GetFileNameWithoutExtension(proc.imagePath));
                        } catch { }

                        // The image path comes from the native command, so it is recorded in the
                        // native view rather than the system-drive view.
                        long procFileUid = _DcFile.CollectFileInfo(
                            proc.imagePath, SystemView.Native);
                        
                        // The folder check matches the newly collected image file, and a match is
                        // queued as a 64-bit dump.
                        if (IsProcessInMinidumpList(procFileUid)) {
                            CheckForCancel();
                            NA.Cmd.CollectMinidumps.ProcessId pid =
                                new NA.Cmd.CollectMinidumps.ProcessId();
                            pid.id = proc.processId;
                            pid.is_64bit = true;
                            pid.name = System.IO.Path.GetFileName(proc.imagePath);
                            dumps.processes.Add(pid);
                        }
                        
                        // Updates the row WriteProcess inserted for this pid, filling the file id
                        // and module count that were skipped there.
                        Sql<ProcessTbl> sql = new Sql<ProcessTbl>(Db);
                        sql.AddField(ProcessTbl.FileIdFK, procFileUid);
                        sql.AddField(ProcessTbl.ModuleCount_LTH, proc.modules.Count);
                        sql.Where.And(ProcessTbl.ProcessID_LTH,
                            SqlWhere.Operator.Equal,
                            proc.processId);
                        sql.Update();
                        // Adds one module row per native module, each linked to the pid and to the
                        // file record of its path.
                        foreach (NA.Cmd.GetOsProcess64.ProcModule mod in proc.modules) {
                            Sql<ProcessModuleTbl> sqlmod = new Sql<ProcessModuleTbl>(Db);
                            sqlmod.AddField(ProcessModuleTbl.ProcessIDFK, proc.processId);
                            sqlmod.AddField(ProcessModuleTbl.ModuleName_LTH, mod.name);
                            sqlmod.AddField(ProcessModuleTbl.FileUidFK,
                                _DcFile.CollectFileInfo(mod.path, SystemView.Native));
                            sqlmod.Insert();
                        }
                    }
                    // Done getting process info.  Now get minidumps for
                    // processes that were identified
                    try {
                        App.Current.ProgressSubItem.Reset(Progress.ModeType.Indeterminate,
                            "Alvovio process minidumps");
                    } catch { }
                    // Dumps are requested only when TEMP was found and at least one process of
                    // either bitness was queued.
                    if (!String.IsNullOrEmpty(dumps.tempdir) && dumps.processes.Count > 0) {
                        try {
                            App.Current.ProgressSubItem.Reset(Progress.ModeType.Determinate,
                                "Alvovio process minidumps", dumps.processes.Count);
                        } catch { }
                        try {
                            List<NA.Cmd.CollectMinidumps.ProcessId> dumpsCompleted;
                            ((NA.NativeApiCmd) new NA.Cmd.CollectMinidumps()).Run(
                                dumps, out dumpsCompleted, 30000);
                            FileInfoCollector dcFile = new FileInfoCollector(Db);
                            // Each completed entry's name is treated as a dump file path and
                            // stored whole under "Minidumps". If storing fails with NotCollected,
                            // a .dmp file is deleted so it is not left behind. Errors on one dump
                            // do not stop the others.
                            foreach (NA.Cmd.CollectMinidumps.ProcessId pid in dumpsCompleted) {
                                CheckForCancel();
                                try {
                                    App.Current.ProgressSubItem.Increment(
                                        System.IO.Path.GetFileName(pid.name));
                                } catch { }
                                try {
                                    FileInfoCollector.CollectionResult result =
                                        dcFile.CollectWholeFile(out dumpFileUid, pid.name,
                                            SystemView.SystemDrive, "Minidumps", (byte[])null);                    
                                    if ((result == FileInfoCollector.CollectionResult.NotCollected) &&
                                        pid.name.EndsWith(".dmp"))
                                    {
                                        System.IO.File.Delete(pid.name);
                                    }
                                } catch { }
                            }
                        } catch (OperationCanceledException) {
                            // Rethrown so the catch-all after it does not swallow cancellation.
                            throw;
                        } catch { }
                    }

                } catch (OperationCanceledException) {
                    throw;
                } catch (Exception) {
                    // Ends the single pass and gives up on the remaining native and dump work.
                    // Rows already written stay in the transaction.
                    break;
                } finally {
                    done = true;
                }
            }
        }
    }
}
