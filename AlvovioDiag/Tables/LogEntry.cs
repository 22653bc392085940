using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    public class LogEntry : TableRow<LogEntry, LogEntryTbl>
    {
        [FieldPropertyAttribute(typeof(LogEntryTbl), LogEntryTbl.Fields.Timestamp_LTH)]
        public DateTime Timestamp { get; set; }
        [FieldPropertyAttribute(typeof(LogEntryTbl), LogEntryTbl.Fields.LogType_LTHD)]
        public string LogType { get; set; }
        [FieldPropertyAttribute(typeof(LogEntryTbl), LogEntryTbl.Fields.Severity_LTHD)]
        public string Severity { get; set; }
        [FieldPropertyAttribute(typeof(LogEntryTbl), LogEntryTbl.Fields.Description_LTH)]
        public string Description { get; set; }
        [FieldPropertyAttribute(typeof(LogEntryTbl), LogEntryTbl.Fields.Fields_LTH)]
        public string Fields { get; set; }

    	public LogEntry(DateTime timestamp, String log_type, ICollection<string> field_values)
		{
                Timestamp = timestamp;
                LogType = log_type;
				Severity = "";
				Description = "";
                Fields = CSVWriter.ToCSV( field_values );
		}

        public LogEntry(DateTime timestamp, String log_type, params string[] field_values)
            : this(timestamp, log_type, (ICollection<string>)field_values)
		{
		}

        public LogEntry() 
        {
            Timestamp = DateTime.MinValue;
            LogType = "";
            Severity = "";
            Description = "";
            Fields = "";
        }

        public static ICollection<LogEntry> LookupList(Db db, String log_type) 
        {
			return LogEntry.LookupList( db, new SqlWhere().And(LogEntryTbl.LogType_LTHD, SqlWhere.Operator.EQ, log_type ));
		}

    }

}
