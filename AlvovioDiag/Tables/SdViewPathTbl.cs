using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Where a view is shown in a profile's tree: a path of language keys separated by "\".
    /// </summary>
    public class SdViewPathTbl : Table
    {
        private const String _tableName = "SdViewPathTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
                 RowId = 0,
            [FieldEnum(FieldType.STR)]
                 Path,
            [FieldEnum(FieldType.LONG, FieldIndex.MULTIPLE)]
                 ViewRowIdFK,
            [FieldEnum(FieldType.LONG, FieldIndex.MULTIPLE)]
                 ProfileRowIdFK
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field Path { get { return new Field(_tableName, Fields.Path); } }
        public static Field ViewRowIdFK { get { return new Field(_tableName, Fields.ViewRowIdFK); } }
        public static Field ProfileRowIdFK { get { return new Field(_tableName, Fields.ProfileRowIdFK); } }

        public SdViewPathTbl()
        {
        }
    }
}
