using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.NativeApi;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Records the tasks of the Task Scheduler as "schtasks /query /fo csv /v" lists them.
	/// </summary>
	public class DcScheduledTasks : Collector
	{
		/// <summary>
		/// Column positions of the verbose CSV listing; the headers themselves are translated, the
		/// order is not.
		/// </summary>
		private const int TaskName = 1, NextRunTime = 2, Status = 3, LastRunTime = 5, LastResult = 6,
			Author = 7, TaskToRun = 8, State = 11, RunAsUser = 14;

		public override SdCmdTbl.Status Run()
		{
			string output;
			try
			{
				output = CommandOutput.Run("schtasks.exe", "/query /fo csv /v");
			}
			catch (Exception ex)
			{
				Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error, ex.Message));
				return SdCmdTbl.Status.Failed;
			}

			Sql.TransactionBegin(Db);
			CSVReader reader = new CSVReader(output.Trim());
			List<string> header = reader.ReadRow();
			List<string> row;
			while (header != null && reader.ReadRow(out row))
			{
				// The header is repeated for every task folder.
				if (row.Count <= RunAsUser || row[TaskName] == header[TaskName])
					continue;
				Sql<ScheduledTasksTbl> sql = new Sql<ScheduledTasksTbl>(Db);
				sql.AddField(ScheduledTasksTbl.TaskName_LTH, row[TaskName]);
				sql.AddField(ScheduledTasksTbl.Status_LTH, row[Status]);
				sql.AddField(ScheduledTasksTbl.State_LTH, row[State]);
				sql.AddField(ScheduledTasksTbl.NextRunTime_LTH, row[NextRunTime]);
				sql.AddField(ScheduledTasksTbl.LastRunTime_LTH, row[LastRunTime]);
				sql.AddField(ScheduledTasksTbl.LastResult_LTH, row[LastResult]);
				sql.AddField(ScheduledTasksTbl.Author_LTH, row[Author]);
				sql.AddField(ScheduledTasksTbl.TaskToRun_LTH, row[TaskToRun]);
				sql.AddField(ScheduledTasksTbl.RunAsUser_LTH, row[RunAsUser]);
				sql.Insert(DbException.Throw.No);
			}
			WriteView();
			Sql.TransactionEnd(Db);
			return SdCmdTbl.Status.Completed;
		}

		private void WriteView()
		{
			Sql sql = new Sql(Db, ScheduledTasksTbl.ToString());
			sql.AddFields(new Field[] { ScheduledTasksTbl.TaskName_LTH, ScheduledTasksTbl.Status_LTH, ScheduledTasksTbl.State_LTH,
				ScheduledTasksTbl.NextRunTime_LTH, ScheduledTasksTbl.LastRunTime_LTH, ScheduledTasksTbl.LastResult_LTH,
				ScheduledTasksTbl.TaskToRun_LTH, ScheduledTasksTbl.RunAsUser_LTH, ScheduledTasksTbl.Author_LTH });
			sql.AddOrderBy(ScheduledTasksTbl.TaskName_LTH, Sql.OrderBy.asc);
			new ScGridView(sql, new ObjectName(this), @"Os_LT\Applications_LT\ScheduledTasks_LT").Write(Db);
		}
	}
}
