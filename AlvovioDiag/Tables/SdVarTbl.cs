using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Named values of a scan. DbVar writes the same columns with VarTypeI 0 and VarTypeStr
    /// "DbVar".
    /// </summary>
    public class SdVarTbl : Table
    {
        private const String _tableName = "SdVarTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        /// <summary>
        /// DbVar is what DbVar.Set writes (0); String is a value written through SdVar.
        /// </summary>
        public enum VarType
        {
            DbVar = 0,
            String
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.STR, FieldIndex.LOOKUP)]
                 Name = 0,
            [FieldEnum(FieldType.STR)]
                 Value,
            [FieldEnum(FieldType.INT)]
                 VarTypeI,
            [FieldEnum(FieldType.STR)]
                 VarTypeStr,
            [FieldEnum(FieldType.STR)]
                 Source
        };

        public static Field Name { get { return new Field(_tableName, Fields.Name); } }
        public static Field Value { get { return new Field(_tableName, Fields.Value); } }
        public static Field VarTypeI { get { return new Field(_tableName, Fields.VarTypeI); } }
        public static Field VarTypeStr { get { return new Field(_tableName, Fields.VarTypeStr); } }
        public static Field Source { get { return new Field(_tableName, Fields.Source); } }

        public SdVarTbl()
        {
        }
    }
}
