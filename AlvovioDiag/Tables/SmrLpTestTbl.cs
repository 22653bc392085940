using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Schema for SmrLpTest rows: one row per load-point test run on a file, with the score it
    /// added. The file's load-point score is the sum of its rows.
    /// </summary>
    public class SmrLpTestTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
            RowId,

            [FieldEnum(FieldType.ForeignKey, FieldIndex.Normal)]
            FileIdFK,

            [FieldEnum(FieldType.Integer)]
            Score_LTH,

            /// <summary>
            /// The question the test asks (a language key or plain text).
            /// </summary>
            [FieldEnum(FieldType.Text)]
            Test_LTH,

            /// <summary>
            /// What was found, shown beside the result.
            /// </summary>
            [FieldEnum(FieldType.Text)]
            Value_LTH,

            [FieldEnum(FieldType.Text)]
            Result_LTH,
        };

        private const String _tableName = "SmrLpTestTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field RowId { get { return (new Field(_tableName, Fields.RowId)); } }
        public static Field FileIdFK { get { return (new Field(_tableName, Fields.FileIdFK)); } }
        public static Field Score_LTH { get { return (new Field(_tableName, Fields.Score_LTH)); } }
        public static Field Test_LTH { get { return (new Field(_tableName, Fields.Test_LTH)); } }
        public static Field Value_LTH { get { return (new Field(_tableName, Fields.Value_LTH)); } }
        public static Field Result_LTH { get { return (new Field(_tableName, Fields.Result_LTH)); } }
    }
}
