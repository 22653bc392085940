using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Raw values of performance counters, one row per counter instance.
    /// </summary>
    public class PerfMonTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring)]
            Object_LTH,

            [FieldEnum(FieldType.fstring)]
            Instance_LTH,

            [FieldEnum(FieldType.fstring)]
            Counter_LTH,

            [FieldEnum(FieldType.fstring)]
            Value_LTH,

            [FieldEnum(FieldType.fstring)]
            TimeSpan_LTH,

            [FieldEnum(FieldType.fstring)]
            ExplainText_LTH,

            [FieldEnum(FieldType.fstring)]
            Parent_LTH
        };

        private const String _tableName = "PerfMonTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field Object_LTH { get { return (new Field(_tableName, Fields.Object_LTH)); } }
        public static Field Instance_LTH { get { return (new Field(_tableName, Fields.Instance_LTH)); } }
        public static Field Counter_LTH { get { return (new Field(_tableName, Fields.Counter_LTH)); } }
        public static Field Value_LTH { get { return (new Field(_tableName, Fields.Value_LTH)); } }
        public static Field TimeSpan_LTH { get { return (new Field(_tableName, Fields.TimeSpan_LTH)); } }
        public static Field ExplainText_LTH { get { return (new Field(_tableName, Fields.ExplainText_LTH)); } }
        public static Field Parent_LTH { get { return (new Field(_tableName, Fields.Parent_LTH)); } }
    }
}
