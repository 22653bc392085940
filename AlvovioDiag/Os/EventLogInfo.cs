/*
 * Holds one Windows event log entry, either copied from a live EventLogEntry or rebuilt from a
 * stored EventLogTbl row, and moves it between the two. Store inserts the entry's values as one
 * row, including a derived UID and event ID. Lookup and LookupAllEntriesInLog select rows by log
 * name, and optionally by index, through the shared columns array. The private row constructor
 * then reads those rows back by position, so the columns array and that constructor's indexes must
 * stay in step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	public class EventLogInfo //plugin datacontainer
	{
		/// <summary>
		/// Every field is copied out of the live entry here, so later reads never touch the event
		/// log again; leading whitespace is trimmed from the message.
		/// </summary>
		public EventLogInfo (EventLogEntry entry, string log_name)
		{
			m_log_name = log_name;
			m_index = entry.Index;
			m_event_type = entry.EntryType;
			m_source = entry.Source;
			m_computer = entry.MachineName;
			m_user = entry.UserName;
			m_message = entry.Message.TrimStart ();
			m_instance_id = entry.InstanceId;
			m_timestamp = entry.TimeGenerated;
		}

		/// <summary>
		/// Inserts one row for this entry. A DbException, for example from a failed insert, is
		/// caught and dropped, so the caller gets no sign that the row was not written.
		/// </summary>
		public void Store (Db db)
		{
			try
			{
				var sql = new Sql<EventLogTbl> (db);
				sql.AddField (EventLogTbl.UID_LTH, m_uid);
                sql.AddField(EventLogTbl.LogName_LTH, m_log_name);
				sql.AddField (EventLogTbl.Index_LTH, m_index);
				// The type is stored twice, as the text from Language.Append and as its integer
				// value; the row constructor rebuilds the type from the integer column only.
				sql.AddField (EventLogTbl.EventType_LTHD, Language.Append (m_event_type));
				sql.AddField (EventLogTbl.EventTypeI, (int)m_event_type);
				sql.AddField (EventLogTbl.Source_LTH, m_source);
				sql.AddField (EventLogTbl.Computer_LTH, m_computer);
				sql.AddField (EventLogTbl.User_LTH, m_user);
				sql.AddField (EventLogTbl.Message_LTH, m_message);
				sql.AddField (EventLogTbl.EventID_LTH, m_event_id);
				sql.AddField (EventLogTbl.InstanceID_LTH, m_instance_id);
				sql.AddField (EventLogTbl.Date_LTH, m_timestamp);

				sql.Insert ();
				return;
			}
			catch (DbException)
			{
			}

			return;
		}

		/// <summary>
		/// Returns the first row matching both log name and index, or null when none matches.
		/// </summary>
		public static EventLogInfo Lookup (Db db, string log_name, int index)
		{
			var sql = new Sql<EventLogTbl> (db);
			sql.AddFields (columns);
			sql.Where.And<string> (EventLogTbl.LogName_LTH, SqlWhere.Operator.Equal, log_name);
			sql.Where.And<int> (EventLogTbl.Index_LTH, SqlWhere.Operator.Equal, index);

			var dt = sql.ExecuteRows ();

			if (dt.Rows.Count <= 0)
				return null;

			return new EventLogInfo (dt.Rows [0]);
		}

		/// <summary>
		/// Returns one object per stored row of the named log, or an empty list when there are
		/// none.
		/// </summary>
		public static List<EventLogInfo> LookupAllEntriesInLog (Db db, string log_name)
		{
			var sql = new Sql<EventLogTbl> (db);
			sql.AddFields (columns);
			sql.Where.And<string> (EventLogTbl.LogName_LTH, SqlWhere.Operator.Equal, log_name);

			var dt = sql.ExecuteRows ();

			var event_list = new List<EventLogInfo> ();

			foreach (DataRow row in dt.Rows)
			{
				event_list.Add (new EventLogInfo (row));
			}

			return event_list;
		}

		/// <summary>
		/// Reads by position in the columns array. Index 0, the UID, is skipped because m_uid is
		/// recomputed from log name and index. Values that fail to convert fall back to 0 or
		/// DateTime.MinValue.
		/// </summary>
		EventLogInfo (DataRow row)
		{
			m_log_name = row [1].ToString ();
			m_index = SdConvert.ChangeType<int> (row [2], 0);
			// Column 3 is EventTypeI in the columns array, the entry type as a number.
			m_event_type = (EventLogEntryType)SdConvert.ChangeType<int> (row [3], 0);
			m_source = row [4].ToString ();
			m_computer = row [5].ToString ();
			m_user = row [6].ToString ();
			m_message = row [7].ToString ();
			m_instance_id = SdConvert.ChangeType<long> (row [8], 0);
			m_timestamp = SdConvert.ChangeType<DateTime> (row [9], DateTime.MinValue);
		}

		/// <summary>
		/// Puts the log name's hash code in the high 32 bits and the index in the low 32 bits. The
		/// UInt32 cast keeps a negative index from sign-extending over the hash. For example, hash
		/// 5 and index 7 give 0x0000000500000007.
		/// </summary>
		public Int64 m_uid
		{
			get { return (Int64)((long)m_log_name.GetHashCode ()) << 32 | (UInt32)m_index; }
		}

		public string m_log_name
		{
			get;
			private set;
		}

		public int m_index
		{
			get;
			private set;
		}

		public EventLogEntryType m_event_type
		{
			get;
			private set;
		}

		public string m_source
		{
			get;
			private set;
		}

		public string m_computer
		{
			get;
			private set;
		}

		public string m_user
		{
			get;
			private set;
		}

		public string m_message
		{
			get;
			private set;
		}

		public long m_instance_id
		{
			get;
			private set;
		}

		/// <summary>
		/// The mask is applied first, then the ushort cast keeps only the low 16 bits, so the
		/// result is the instance ID modulo 65536. For example, 0x40001234 gives 0x1234, which is
		/// 4660.
		/// </summary>
		public long m_event_id
		{
			get { var hid = (ushort)(m_instance_id & 0x3fffffff); return hid; }
		}

		public DateTime m_timestamp
		{
			get;
			private set;
		}

		/// <summary>
		/// Column order shared by both lookups; the row constructor's indexes 1 to 9 depend on it.
		/// </summary>
		static Field[] columns = { EventLogTbl.UID_LTH,
			EventLogTbl.LogName_LTH,
			EventLogTbl.Index_LTH,
			EventLogTbl.EventTypeI,
			EventLogTbl.Source_LTH,
			EventLogTbl.Computer_LTH,
			EventLogTbl.User_LTH,
			EventLogTbl.Message_LTH,
			EventLogTbl.InstanceID_LTH,
			EventLogTbl.Date_LTH
		};
    }
}
