using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Log entries of script commands. DbLog writes to the same columns, so its entry types 0 to 3
    /// share EntryTypeI with the types below.
    /// </summary>
    public class SdCmdLogTbl : Table
    {
        private const String _tableName = "SdCmdLogTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        /// <summary>
        /// Kind of a log entry. Exception is 0 as in DbLog.EntryType; 1 to 3 are DbLog's plugin
        /// and reboot entries, so the types here start after them.
        /// </summary>
        public enum EntryType
        {
            Exception = 0,
            ExceptionOccured = Exception,
            ExceptionCaught = Exception,

            Error = 4,
            CommandFailed = Error,
            FileReferenceFailed,
            DataNotCollected,
            Warning,
            Advisory,
            Info,
            Informational = Info,
            Ok,
            Start,
            Written,
            Duplicate,
            Minor,
            Major,
            Debug1,
            Debug2,
            Debug3
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
                 RowId = 0,
            [FieldEnum(FieldType.LONG, FieldIndex.MULTIPLE)]
                 CmdIdFK,
            [FieldEnum(FieldType.STR)]
                 Source_LTH,
            [FieldEnum(FieldType.DATE)]
                 Time_LTH,
            [FieldEnum(FieldType.INT)]
                 EntryTypeI,
            [FieldEnum(FieldType.STR)]
                 EntryType_LTH,
            [FieldEnum(FieldType.STR)]
                 Entry_LTH
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field CmdIdFK { get { return new Field(_tableName, Fields.CmdIdFK); } }
        public static Field Source_LTH { get { return new Field(_tableName, Fields.Source_LTH); } }
        public static Field Time_LTH { get { return new Field(_tableName, Fields.Time_LTH); } }
        public static Field EntryTypeI { get { return new Field(_tableName, Fields.EntryTypeI); } }
        public static Field EntryType_LTH { get { return new Field(_tableName, Fields.EntryType_LTH); } }
        public static Field Entry_LTH { get { return new Field(_tableName, Fields.Entry_LTH); } }

        public SdCmdLogTbl()
        {
        }
    }
}
