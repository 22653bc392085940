using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Named values a product found, e.g. "Enforce.DBPresent" of product Enforce.
    /// </summary>
    public class SdProdVarTbl : Table
    {
        private const String _tableName = "SdProdVarTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        /// <summary>
        /// Kind of value. Text, Str and String are the same plain text.
        /// </summary>
        public enum ValueType
        {
            Text = 0,
            Str = Text,
            String = Text,
            Value,
            Directory
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.STR, FieldIndex.MULTIPLE)]
                 ShortNameFK = 0,
            [FieldEnum(FieldType.STR, FieldIndex.LOOKUP)]
                 LookupName,
            [FieldEnum(FieldType.INT)]
                 TypeI,
            [FieldEnum(FieldType.STR)]
                 Type_LTHD,
            [FieldEnum(FieldType.STR)]
                 Value
        };

        public static Field ShortNameFK { get { return new Field(_tableName, Fields.ShortNameFK); } }
        public static Field LookupName { get { return new Field(_tableName, Fields.LookupName); } }
        public static Field TypeI { get { return new Field(_tableName, Fields.TypeI); } }
        public static Field Type_LTHD { get { return new Field(_tableName, Fields.Type_LTHD); } }
        public static Field Value { get { return new Field(_tableName, Fields.Value); } }

        public SdProdVarTbl()
        {
        }
    }
}
