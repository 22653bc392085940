using System;
using System.ComponentModel;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// One module loaded in a collected process, stored in ProcessModuleTbl.
	/// </summary>
	public class ProcessModule : TableRow<ProcessModule, ProcessModuleTbl>
	{
		[FieldProperty(typeof(ProcessModuleTbl), ProcessModuleTbl.Fields.ProcessIDFK)]
		public int ProcessId { get; set; }

		[FieldProperty(typeof(ProcessModuleTbl), ProcessModuleTbl.Fields.ModuleName_LTH)]
		public string ModuleName { get; set; }

		[FieldProperty(typeof(ProcessModuleTbl), ProcessModuleTbl.Fields.FileUidFK)]
		public long FileId { get; set; }

		/// <summary>
		/// Stores the modules of the process with their files and returns the file row id of its
		/// main module (0 if it was not found). A 64-bit process (bit 64) is skipped: a 32-bit
		/// process cannot list its modules, which the native helper collects instead.
		/// </summary>
		internal static long Write(Db db, FileInfoCollector dcFile, System.Diagnostics.Process process,
			int processId, int bit, BackgroundWorker workerThread)
		{
			long mainModuleUid = 0;
			if (64 == bit)
				return mainModuleUid;

			string mainModulePath = null;
			try
			{
				mainModulePath = process.MainModule.FileName;
			}
			catch (Exception) { }

			System.Diagnostics.ProcessModuleCollection modules;
			try
			{
				modules = process.Modules;
			}
			catch (Exception)
			{
				// Access denied, or the process has ended.
				return mainModuleUid;
			}

			foreach (System.Diagnostics.ProcessModule module in modules)
			{
				if (workerThread != null)
					workerThread.CheckForCancel();
				try
				{
					ProcessModule row = new ProcessModule();
					row.ProcessId = processId;
					row.ModuleName = module.ModuleName;
					// Same view as the main module in ScProcessAll, so the two get the same file row.
					row.FileId = dcFile.CollectFileInfo(module.FileName, SystemView.SystemDrive);
					row.Write(db);
					if (string.Equals(module.FileName, mainModulePath, StringComparison.OrdinalIgnoreCase))
						mainModuleUid = row.FileId;
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (Exception) { }
			}
			return mainModuleUid;
		}

		/// <summary>
		/// The modules grid: the process columns, the module name and its file.
		/// </summary>
		internal static void WriteViewModules(Db db)
		{
			Sql sql = new Sql(db, ProcessModuleTbl.ToString());
			sql.AddFields(ScProcessAll.ProcessFirstFields());
			sql.AddField(ProcessModuleTbl.ModuleName_LTH);
			sql.Join(SqlInst.JoinType.Left, ProcessTbl.ProcessID_LTH, ProcessModuleTbl.ProcessIDFK);
			FsFiles.DisplayFileColumns(sql, ProcessModuleTbl.FileUidFK, false);
			new ScGridView(sql, new ObjectName(), @"Os_LT\Processes_LT\Modules_LT").Write(db);
		}
	}

	/// <summary>
	/// One thread of a collected process, stored in ProcessThreadTbl.
	/// </summary>
	public class ProcessThread : TableRow<ProcessThread, ProcessThreadTbl>
	{
		[FieldProperty(typeof(ProcessThreadTbl), ProcessThreadTbl.Fields.ProcessIDFK)]
		public int ProcessId { get; set; }

		[FieldProperty(typeof(ProcessThreadTbl), ProcessThreadTbl.Fields.ThreadID_LTH)]
		public int ThreadId { get; set; }

		[FieldProperty(typeof(ProcessThreadTbl), ProcessThreadTbl.Fields.BasePriority_LTH)]
		public int BasePriority { get; set; }

		[FieldProperty(typeof(ProcessThreadTbl), ProcessThreadTbl.Fields.CurrentPriority_LTH)]
		public int CurrentPriority { get; set; }

		[FieldProperty(typeof(ProcessThreadTbl), ProcessThreadTbl.Fields.ThreadStateI, ProcessThreadTbl.Fields.ThreadState_LTHD)]
		public System.Diagnostics.ThreadState ThreadState { get; set; }

		[FieldProperty(typeof(ProcessThreadTbl), ProcessThreadTbl.Fields.WaitReason_LTHD)]
		public string WaitReason { get; set; }

		[FieldProperty(typeof(ProcessThreadTbl), ProcessThreadTbl.Fields.StartTime_LTH)]
		public DateTime StartTime { get; set; }

		[FieldProperty(typeof(ProcessThreadTbl), ProcessThreadTbl.Fields.TotalProcessorTimeSecs_LTH)]
		public long TotalProcessorTimeSecs { get; set; }

		/// <summary>
		/// Stores the threads of the process. A value that cannot be read keeps its default; a
		/// thread that ended while being read is left out.
		/// </summary>
		internal static void Write(Db db, System.Diagnostics.Process process, int processId, BackgroundWorker workerThread)
		{
			System.Diagnostics.ProcessThreadCollection threads;
			try
			{
				threads = process.Threads;
			}
			catch (Exception)
			{
				return;
			}

			foreach (System.Diagnostics.ProcessThread thread in threads)
			{
				if (workerThread != null)
					workerThread.CheckForCancel();
				ProcessThread row = new ProcessThread();
				row.ProcessId = processId;
				row.WaitReason = string.Empty;
				try
				{
					row.ThreadId = thread.Id;
					row.ThreadState = thread.ThreadState;
				}
				catch (Exception)
				{
					continue;
				}
				try { row.BasePriority = thread.BasePriority; } catch (Exception) { }
				try { row.CurrentPriority = thread.CurrentPriority; } catch (Exception) { }
				try
				{
					if (row.ThreadState == System.Diagnostics.ThreadState.Wait)
						row.WaitReason = thread.WaitReason.ToString();
				}
				catch (Exception) { }
				try { row.StartTime = thread.StartTime; } catch (Exception) { }
				try { row.TotalProcessorTimeSecs = Convert.ToInt64(thread.TotalProcessorTime.TotalSeconds); } catch (Exception) { }
				row.Write(db);
			}
		}

		/// <summary>
		/// The threads grid: the process columns and the thread values.
		/// </summary>
		internal static void WriteViewThreads(Db db)
		{
			Sql sql = new Sql(db, ProcessThreadTbl.ToString());
			sql.AddFields(ScProcessAll.ProcessFirstFields());
			sql.AddFields(new Field[] { ProcessThreadTbl.ThreadID_LTH, ProcessThreadTbl.ThreadState_LTHD,
				ProcessThreadTbl.WaitReason_LTHD, ProcessThreadTbl.BasePriority_LTH, ProcessThreadTbl.CurrentPriority_LTH,
				ProcessThreadTbl.StartTime_LTH, ProcessThreadTbl.TotalProcessorTimeSecs_LTH });
			sql.Join(SqlInst.JoinType.Left, ProcessTbl.ProcessID_LTH, ProcessThreadTbl.ProcessIDFK);
			new ScGridView(sql, new ObjectName(), @"Os_LT\Processes_LT\Threads_LT").Write(db);
		}
	}
}
