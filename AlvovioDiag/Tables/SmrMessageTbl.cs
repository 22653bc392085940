using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Schema for SmrMessage rows: the progress messages the SMR engine reported during a scan.
    /// </summary>
    public class SmrMessageTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
            RowId,

            /// <summary>
            /// Holds an SmrStatusCode value, and StatusCode_LTHD its text.
            /// </summary>
            [FieldEnum(FieldType.Integer)]
            StatusCodeI,

            [FieldEnum(FieldType.Text)]
            StatusCode_LTHD,

            [FieldEnum(FieldType.Text)]
            Message_LTH,

            [FieldEnum(FieldType.Text)]
            Param_LTH,

            [FieldEnum(FieldType.Integer)]
            Result_LTH,
        };

        private const String _tableName = "SmrMessageTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field RowId { get { return (new Field(_tableName, Fields.RowId)); } }
        public static Field StatusCodeI { get { return (new Field(_tableName, Fields.StatusCodeI)); } }
        public static Field StatusCode_LTHD { get { return (new Field(_tableName, Fields.StatusCode_LTHD)); } }
        public static Field Message_LTH { get { return (new Field(_tableName, Fields.Message_LTH)); } }
        public static Field Param_LTH { get { return (new Field(_tableName, Fields.Param_LTH)); } }
        public static Field Result_LTH { get { return (new Field(_tableName, Fields.Result_LTH)); } }
    }
}
