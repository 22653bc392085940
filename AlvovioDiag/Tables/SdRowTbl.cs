using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row for each test of a report: the report's Source, the test's status and the
    /// SdVarClass row that holds the serialized test.
    /// </summary>
    public class SdRowTbl : Table
    {
        private const String _tableName = "SdRowTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
                 RowId = 0,
            [FieldEnum(FieldType.STR, FieldIndex.LOOKUP)]
                 Source,
            [FieldEnum(FieldType.INT)]
                 StatusI,
            [FieldEnum(FieldType.STR)]
                 Status_LT,
            [FieldEnum(FieldType.LONG)]
                 VarClassRowIdFK
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field Source { get { return new Field(_tableName, Fields.Source); } }
        public static Field StatusI { get { return new Field(_tableName, Fields.StatusI); } }
        public static Field Status_LT { get { return new Field(_tableName, Fields.Status_LT); } }
        public static Field VarClassRowIdFK { get { return new Field(_tableName, Fields.VarClassRowIdFK); } }

        public SdRowTbl()
        {
        }
    }
}
