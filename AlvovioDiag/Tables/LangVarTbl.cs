using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    public class LangVarTbl : Table
    {
        private const String _tableName = "LangVarTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.STR, FieldIndex.UNIQUE)]
                 Name = 0,
            [FieldEnum(FieldType.STR)]
                 Value,
            [FieldEnum(FieldType.STR)]
                 Source
        };

        public static Field Name { get { return new Field(_tableName, Fields.Name); } }
        public static Field Value { get { return new Field(_tableName, Fields.Value); } }
        public static Field Source { get { return new Field(_tableName, Fields.Source); } }

        public LangVarTbl()
        {
        }
    }
}
