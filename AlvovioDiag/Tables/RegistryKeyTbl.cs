using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Schema for collected registry keys: one row per key, keyed by UID (a hash of the key's
    /// native path). Hive roots are stored with parent 0. A key that a 32-bit process sees under
    /// another parent (Wow6432Node) also records that parent and its name in that view.
    /// </summary>
    public class RegistryKeyTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint64, FieldIndex.Primary)]
            UID_LTH,

            [FieldEnum(FieldType.fint64, FieldIndex.Index)]
            ParentKey_LTH,

            [FieldEnum(FieldType.fint64, FieldIndex.Index)]
            Wow64ParentKey_LTH,

            /// <summary>
            /// RegHive value cast to int.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            Hive_LTH,

            [FieldEnum(FieldType.fstring)]
            HiveName_LTH,

            /// <summary>
            /// Key path below the hive, without the hive name.
            /// </summary>
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            Path_LTH,

            [FieldEnum(FieldType.fstring)]
            Name_LTH,

            [FieldEnum(FieldType.fstring)]
            Wow64Name_LTH,

            [FieldEnum(FieldType.fdatetime)]
            TimeModified_LTH,

            [FieldEnum(FieldType.fstring)]
            SymLink_LTH,

            [FieldEnum(FieldType.fint64)]
            LinkTarget_LTH,

            [FieldEnum(FieldType.fint32)]
            LinkType_LTH,

            [FieldEnum(FieldType.fbool)]
            AllSubkeysCollected_LTHD,

            [FieldEnum(FieldType.fbool)]
            AllValuesCollected_LTHD,

            [FieldEnum(FieldType.fbool)]
            Exists_LTHD,

            [FieldEnum(FieldType.fint32)]
            Error_LTHD
        };

        private const String _tableName = "RegistryKeyTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field UID_LTH { get { return (new Field(_tableName, Fields.UID_LTH)); } }
        public static Field ParentKey_LTH { get { return (new Field(_tableName, Fields.ParentKey_LTH)); } }
        public static Field Wow64ParentKey_LTH { get { return (new Field(_tableName, Fields.Wow64ParentKey_LTH)); } }
        public static Field Hive_LTH { get { return (new Field(_tableName, Fields.Hive_LTH)); } }
        public static Field HiveName_LTH { get { return (new Field(_tableName, Fields.HiveName_LTH)); } }
        public static Field Path_LTH { get { return (new Field(_tableName, Fields.Path_LTH)); } }
        public static Field Name_LTH { get { return (new Field(_tableName, Fields.Name_LTH)); } }
        public static Field Wow64Name_LTH { get { return (new Field(_tableName, Fields.Wow64Name_LTH)); } }
        public static Field TimeModified_LTH { get { return (new Field(_tableName, Fields.TimeModified_LTH)); } }
        public static Field SymLink_LTH { get { return (new Field(_tableName, Fields.SymLink_LTH)); } }
        public static Field LinkTarget_LTH { get { return (new Field(_tableName, Fields.LinkTarget_LTH)); } }
        public static Field LinkType_LTH { get { return (new Field(_tableName, Fields.LinkType_LTH)); } }
        public static Field AllSubkeysCollected_LTHD { get { return (new Field(_tableName, Fields.AllSubkeysCollected_LTHD)); } }
        public static Field AllValuesCollected_LTHD { get { return (new Field(_tableName, Fields.AllValuesCollected_LTHD)); } }
        public static Field Exists_LTHD { get { return (new Field(_tableName, Fields.Exists_LTHD)); } }
        public static Field Error_LTHD { get { return (new Field(_tableName, Fields.Error_LTHD)); } }
    }
}
