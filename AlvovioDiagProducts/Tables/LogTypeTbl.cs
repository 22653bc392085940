using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Kinds of parsed log entries (LogEntryTbl.LogType_LTHD) with the names of their columns,
    /// comma separated, in the order of LogEntryTbl.Fields_LTH.
    /// </summary>
    public class LogTypeTbl : Table
    {
        private const String _tableName = "LogTypeTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.STR, FieldIndex.LOOKUP)]
                 Name_LTHD = 0,
            [FieldEnum(FieldType.STR)]
                 Columns_LTH
        };

        public static Field Name_LTHD { get { return new Field(_tableName, Fields.Name_LTHD); } }
        public static Field Columns_LTH { get { return new Field(_tableName, Fields.Columns_LTH); } }

        public LogTypeTbl()
        {
        }
    }
}
