using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    public class LangStrTbl : Table
    {
        private const String _tableName = "LangStrTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.STR, FieldIndex.UNIQUE)]
                 Name = 0,
            [FieldEnum(FieldType.STR, FieldIndex.MULTIPLE)]
                 Iso,
            [FieldEnum(FieldType.STR)]
                 Text,
            [FieldEnum(FieldType.BOOL, FieldIndex.MULTIPLE)]
                 Copy,
            [FieldEnum(FieldType.STR)]
                 Source
        };

        public static Field Name { get { return new Field(_tableName, Fields.Name); } }
        public static Field Iso { get { return new Field(_tableName, Fields.Iso); } }
        public static Field Text { get { return new Field(_tableName, Fields.Text); } }
        public static Field Copy { get { return new Field(_tableName, Fields.Copy); } }
        public static Field Source { get { return new Field(_tableName, Fields.Source); } }

        public LangStrTbl()
        {
        }
    }
}
