using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Schema for collected registry values: one row per value, keyed by UID, under the key row
    /// ParentKey_LTH of RegistryKeyTbl. Value_LTH holds the data as text, Data_LTH the raw bytes.
    /// </summary>
    public class RegistryValueTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint64, FieldIndex.Primary)]
            UID_LTH,

            [FieldEnum(FieldType.fint64, FieldIndex.Index)]
            ParentKey_LTH,

            [FieldEnum(FieldType.fstring)]
            Name_LTH,

            /// <summary>
            /// RegValueKind value.
            /// </summary>
            [FieldEnum(FieldType.fint64)]
            TypeI,

            /// <summary>
            /// Win32 name of the type, e.g. REG_SZ.
            /// </summary>
            [FieldEnum(FieldType.fstring)]
            TypeName_LTH,

            [FieldEnum(FieldType.fstring)]
            Value_LTH,

            [FieldEnum(FieldType.fblob)]
            Data_LTH,

            [FieldEnum(FieldType.fbool)]
            Exists_LTHD,

            [FieldEnum(FieldType.fint32)]
            Error_LTHD
        };

        private const String _tableName = "RegistryValueTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field UID_LTH { get { return (new Field(_tableName, Fields.UID_LTH)); } }
        public static Field ParentKey_LTH { get { return (new Field(_tableName, Fields.ParentKey_LTH)); } }
        public static Field Name_LTH { get { return (new Field(_tableName, Fields.Name_LTH)); } }
        public static Field TypeI { get { return (new Field(_tableName, Fields.TypeI)); } }
        public static Field TypeName_LTH { get { return (new Field(_tableName, Fields.TypeName_LTH)); } }
        public static Field Value_LTH { get { return (new Field(_tableName, Fields.Value_LTH)); } }
        public static Field Data_LTH { get { return (new Field(_tableName, Fields.Data_LTH)); } }
        public static Field Exists_LTHD { get { return (new Field(_tableName, Fields.Exists_LTHD)); } }
        public static Field Error_LTHD { get { return (new Field(_tableName, Fields.Error_LTHD)); } }
    }
}
