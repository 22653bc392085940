using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Objects stored as XML: the file of the assembly and the full name of the class to read
    /// them back with, and the Source they were written under.
    /// </summary>
    public class SdVarClassTbl : Table
    {
        private const String _tableName = "SdVarClassTbl";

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
            [FieldEnum(FieldType.STR)]
                 Dll,
            [FieldEnum(FieldType.STR)]
                 ClassName,
            [FieldEnum(FieldType.STR)]
                 Xml
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field Source { get { return new Field(_tableName, Fields.Source); } }
        public static Field Dll { get { return new Field(_tableName, Fields.Dll); } }
        public static Field ClassName { get { return new Field(_tableName, Fields.ClassName); } }
        public static Field Xml { get { return new Field(_tableName, Fields.Xml); } }

        public SdVarClassTbl()
        {
        }
    }
}
