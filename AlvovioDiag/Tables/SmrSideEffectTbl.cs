using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Schema for the side effects of the programs a removal scan saved in SmrFileTbl.
    /// </summary>
    public class SmrSideEffectTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
            RowId,

            /// <summary>
            /// The RowId of the program's row in SmrFileTbl.
            /// </summary>
            [FieldEnum(FieldType.ForeignKey, FieldIndex.Normal)]
            SmrFileIdFK,

            [FieldEnum(FieldType.Text)]
            Target_LTH,

            [FieldEnum(FieldType.Text)]
            Type_LTH,
        };

        private const String _tableName = "SmrSideEffectTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field RowId { get { return (new Field(_tableName, Fields.RowId)); } }
        public static Field SmrFileIdFK { get { return (new Field(_tableName, Fields.SmrFileIdFK)); } }
        public static Field Target_LTH { get { return (new Field(_tableName, Fields.Target_LTH)); } }
        public static Field Type_LTH { get { return (new Field(_tableName, Fields.Type_LTH)); } }
    }
}
