using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row per event log entry. UID_LTH combines the log name and the entry index, so an entry
    /// collected twice is stored once.
    /// </summary>
    public class EventLogTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint64, FieldIndex.Primary)]
            UID_LTH,

            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            LogName_LTH,

            [FieldEnum(FieldType.fint32)]
            Index_LTH,

            /// <summary>
            /// Holds a System.Diagnostics.EventLogEntryType value; EventType_LTHD is its text.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            EventTypeI,

            [FieldEnum(FieldType.fstring)]
            EventType_LTHD,

            [FieldEnum(FieldType.fstring)]
            Source_LTH,

            [FieldEnum(FieldType.fstring)]
            Computer_LTH,

            [FieldEnum(FieldType.fstring)]
            User_LTH,

            [FieldEnum(FieldType.fstring)]
            Message_LTH,

            [FieldEnum(FieldType.fint64)]
            EventID_LTH,

            [FieldEnum(FieldType.fint64)]
            InstanceID_LTH,

            [FieldEnum(FieldType.fdatetime)]
            Date_LTH
        };

        private const String _tableName = "EventLogTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field UID_LTH { get { return (new Field(_tableName, Fields.UID_LTH)); } }
        public static Field LogName_LTH { get { return (new Field(_tableName, Fields.LogName_LTH)); } }
        public static Field Index_LTH { get { return (new Field(_tableName, Fields.Index_LTH)); } }
        public static Field EventTypeI { get { return (new Field(_tableName, Fields.EventTypeI)); } }
        public static Field EventType_LTHD { get { return (new Field(_tableName, Fields.EventType_LTHD)); } }
        public static Field Source_LTH { get { return (new Field(_tableName, Fields.Source_LTH)); } }
        public static Field Computer_LTH { get { return (new Field(_tableName, Fields.Computer_LTH)); } }
        public static Field User_LTH { get { return (new Field(_tableName, Fields.User_LTH)); } }
        public static Field Message_LTH { get { return (new Field(_tableName, Fields.Message_LTH)); } }
        public static Field EventID_LTH { get { return (new Field(_tableName, Fields.EventID_LTH)); } }
        public static Field InstanceID_LTH { get { return (new Field(_tableName, Fields.InstanceID_LTH)); } }
        public static Field Date_LTH { get { return (new Field(_tableName, Fields.Date_LTH)); } }
    }
}
