using System;
using System.Diagnostics;
using Alvovio.Diag.Framework;
using Td = Alvovio.Diag.Tables;
using Al = Alvovio.Diag.Framework.Language;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Collect event log.
	/// </summary>
	public class ScEventLog : Collector
	{
		/// <summary>
		/// If true, use a Name for hierarchy filed of the Comamnds_LT table
		/// to distinguish from other instances of same type.
		/// </summary>
		protected override bool AddNameToSource { get { return true; } }
		/// <summary>
		/// Set LogName.
		/// </summary>
		public string LogName { get; set; }
		/// <summary>
		/// Set MaxEntries.
		/// </summary>
		public int MaxEntries { get; set; }
		/// <summary>
		/// Set MaxHours.
		/// </summary>
		public uint MaxHours { get; set; }
		/// <summary>
		/// Examine the event log objcet.
		/// </summary>
		/// <returns>The status of the operation.</returns>
		public override Td.SdCmdTbl.Status Run()
		{
			// Without a log name, nothing is collected and no views are written.
			if (this.LogName == null)
			{
				Log(new Td.CmdLogEntry(
					new ObjectName(this),
					Td.SdCmdLogTbl.EntryType.Error,
					"No event log specified."));
				return Td.SdCmdTbl.Status.Error;
			}

			string exceptMessage;
			Td.SdCmdTbl.Status r = Collect(out exceptMessage);
			if (r == Td.SdCmdTbl.Status.Error)
			{
				Log(new Td.CmdLogEntry(
					new ObjectName(this),
					Td.SdCmdLogTbl.EntryType.Error,
					exceptMessage));
			}

			// Views are written even after a failed collection, so the reports still cover
			// whatever the table already holds.
			WriteViews(Db);
			return r;
		}

		/// <summary>
		/// Collect event logs.
		/// </summary>
		private Td.SdCmdTbl.Status Collect(out string exceptMessage)
		{
			exceptMessage = string.Empty;

			// One transaction for the whole log. Any failure rolls back every entry collected from
			// this log in this run.
			Sql.TransactionBegin(Db);
			try
			{
				Collect();
				Sql.TransactionEnd(Db);
				return Td.SdCmdTbl.Status.Completed;
			}
			catch (Exception ex)
			{
				Sql.TransactionRollBack(Db);
				exceptMessage = ex.Message;
			}
			return Td.SdCmdTbl.Status.Error;
		}

		/// <summary>
		/// Write event log view.
		/// </summary>
		internal static void WriteViews(Db db)
		{
			WriteView1(db);
			WriteView2(db);
			WriteView3(db);
			WriteView4(db);
			WriteView5(db);
			WriteView6(db);
		}

		/// <summary>
		/// Create a view with given fields and sorting criteria.
		/// </summary>
		/// <param name="db">Given database.</param>
		/// <returns>Sbl object.</returns>
		private static Sql BaseView(Db db)
		{
			Sql sql = new Sql(db, Td.EventLogTbl.ToString());
			sql.AddFields(
				Td.EventLogTbl.Date_LTH,
				Td.EventLogTbl.LogName_LTH,
				Td.EventLogTbl.EventType_LTHD,
				Td.EventLogTbl.Source_LTH,
				Td.EventLogTbl.Computer_LTH,
				Td.EventLogTbl.User_LTH,
				Td.EventLogTbl.EventID_LTH,
				Td.EventLogTbl.Message_LTH);
			// Newest entries come first in every view built on this base.
			sql.AddOrderBy(Td.EventLogTbl.Date_LTH, Sql.OrderBy.Descend);
			return sql;
		}

		/// <summary>
		/// Create event log's all view.
		/// </summary>
		/// <param name="db">Given database.</param>
		private static void WriteView1(Db db)
		{
			Sql sql = BaseView(db);
			// provide this view
			new ScGridView(
				sql,
				new ObjectName(),
				"Os_LT\\EventViewer_LT\\All_LT").Write(db);
		}

		/// <summary>
		/// Create event log's error view.
		/// </summary>
		/// <param name="db">Given database.</param>
		private static void WriteView2(Db db)
		{
			Sql sql = BaseView(db);
			// Filters on the numeric EventTypeI column, not on the display column.
			sql.Where.And<int>(Td.EventLogTbl.EventTypeI, SqlWhere.Operator.Equal, ((int)EventLogEntryType.Error));
			new ScGridView(sql, new ObjectName(), "Os_LT\\EventViewer_LT\\Reports_LT\\Errors_LT").Write(db);
		}

		/// <summary>
		/// Create event log's recoginize ungraceful shutdown view.
		/// </summary>
		/// <param name="db">Given database.</param>
		private static void WriteView3(Db db)
		{
			Sql sql = BaseView(db);
			// These column names are raw SQL text and must match the EventLogTbl columns. Renaming
			// a column breaks this view.
			sql.Where.Clause =
				"(LogName_LTH = 'System' AND Source_LTH='EventLog' AND EventID_LTH IN(6006,6009,6005)) OR " +
				"(LogName_LTH = 'System' AND Source_LTH='USER32' AND EventID_LTH=1074)";
			new ScGridView(sql, new ObjectName(), "Os_LT\\EventViewer_LT\\Reports_LT\\NormalStopStart_LT").Write(db);
		}

		/// <summary>
		/// Create event log's unexpected shutdown view.
		/// </summary>
		/// <param name="db">Given database.</param>
		private static void WriteView4(Db db)
		{
			Sql sql = BaseView(db);
			sql.Where.And<string>(Td.EventLogTbl.LogName_LTH, SqlWhere.Operator.Equal, "System");
			sql.Where.And<string>(Td.EventLogTbl.Source_LTH, SqlWhere.Operator.Equal, "EventLog");
			sql.Where.And<int>(Td.EventLogTbl.EventID_LTH, SqlWhere.Operator.Equal, 6008);
			new ScGridView(sql, new ObjectName(), "Os_LT\\EventViewer_LT\\Reports_LT\\UnexpectedShutdown_LT").Write(db);
		}

		/// <summary>
		/// Create event log's uptime view.
		/// </summary>
		/// <param name="db">Given database.</param>
		private static void WriteView5(Db db)
		{
			Sql sql = BaseView(db);
			sql.Where.And<string>(Td.EventLogTbl.LogName_LTH, SqlWhere.Operator.Equal, "System");
			sql.Where.And<string>(Td.EventLogTbl.Source_LTH, SqlWhere.Operator.Equal, "EventLog");
			sql.Where.And<int>(Td.EventLogTbl.EventID_LTH, SqlWhere.Operator.Equal, 6013);
			new ScGridView(sql, new ObjectName(), "Os_LT\\EventViewer_LT\\Reports_LT\\Uptime_LT").Write(db);
		}

		/// <summary>
		/// Create event log's Windows Update view.
		/// </summary>
		/// <param name="db">Given database.</param>
		private static void WriteView6(Db db)
		{
			Sql sql = BaseView(db);
			sql.Where.And<string>(Td.EventLogTbl.LogName_LTH, SqlWhere.Operator.Equal, "System");
			sql.Where.And<string>(Td.EventLogTbl.Source_LTH, SqlWhere.Operator.Equal, "Windows Update Agent");
			// The In operator takes its value list as one comma-separated string.
			sql.Where.And<string>(Td.EventLogTbl.EventID_LTH, SqlWhere.Operator.In, "19,20");
			new ScGridView(sql, new ObjectName(), "Os_LT\\EventViewer_LT\\Reports_LT\\WindowsUpdates_LT").Write(db);
		}

		/// <summary>
		/// Collect event log.
		/// </summary>
		/// <exception cref="Exception">
		/// Throws if LogName doesn't exist.
		/// </exception>
		private void Collect()
		{
			// Throws so that the outer Collect rolls back and Run reports Error.
			if (!System.Diagnostics.EventLog.Exists(this.LogName))
			{
				String message = "The event log \"" + LogName + "\" doesn't exist.";
				Log(new Td.CmdLogEntry(new ObjectName(this, this.LogName), Td.SdCmdLogTbl.EntryType.Error, message));
				throw new Exception(message);
			}

			System.Diagnostics.EventLog log = new System.Diagnostics.EventLog(this.LogName);

			App.Current.ProgressSubItem.Reset(Progress.ModeType.Circular,
				String.Format("Collecting {0} event log", this.LogName), 100);

			// MaxHours of 0 means no time limit. MinValue lets every entry pass the check below.
			DateTime maxTime = DateTime.MinValue;
			if (this.MaxHours > 0)
				maxTime = DateTime.Now.AddHours(-MaxHours);

			int recordsCollect = log.Entries.Count;
			int startIndex = 0;
			// A MaxEntries of 0 or less means all entries. Otherwise only the last MaxEntries
			// indexes are read. For example, 5000 entries with MaxEntries 1000 reads indexes 4000
			// to 4999.
			if (this.MaxEntries > 0 && recordsCollect > this.MaxEntries)
			{
				startIndex = recordsCollect - MaxEntries;
				recordsCollect = this.MaxEntries;
			}

			for (int i = startIndex; i < (startIndex + recordsCollect); i++)
			{
				// Entries older than the cutoff still count toward MaxEntries, so fewer than
				// MaxEntries may be stored.
				if (log.Entries[i].TimeGenerated < maxTime)
				{
					continue;
				}
                // Progress advances only for entries that are stored.
                App.Current.ProgressSubItem.Increment();
                EventLogInfo entry = new EventLogInfo(log.Entries[i], this.LogName );
				entry.Store(this.Db);
			}
		}
	}
}
