using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Global scan exceptions of the endpoint client, read from serdef.dat.
    /// </summary>
    public class EPClientExceptionTbl : Table
    {
        private const String _tableName = "EPClientExceptionTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        /// <summary>
        /// Exclusions: an exception with scan categories; Collected: one without.
        /// </summary>
        public enum Source
        {
            Collected = 0,
            Exclusions
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
                 RowId = 0,
            [FieldEnum(FieldType.STR, FieldIndex.LOOKUP)]
                 ExceptionType_LTH,
            [FieldEnum(FieldType.STR)]
                 ExcludeSubdirectories_LTH,
            [FieldEnum(FieldType.STR)]
                 ExtensionList_LTH,
            [FieldEnum(FieldType.STR)]
                 FirstAction_LTH,
            [FieldEnum(FieldType.STR)]
                 Name_LTH,
            [FieldEnum(FieldType.STR)]
                 Owner_LTH,
            [FieldEnum(FieldType.STR)]
                 ProtectionTechnology_LTH,
            [FieldEnum(FieldType.STR)]
                 ScanCategories_LTH,
            [FieldEnum(FieldType.STR)]
                 SecondAction_LTH,
            [FieldEnum(FieldType.STR)]
                 Value_LTH,
            [FieldEnum(FieldType.STR)]
                 ExpandedValue_LTH,
            [FieldEnum(FieldType.INT)]
                 SourceI,
            [FieldEnum(FieldType.STR)]
                 Source_LTHD
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field ExceptionType_LTH { get { return new Field(_tableName, Fields.ExceptionType_LTH); } }
        public static Field ExcludeSubdirectories_LTH { get { return new Field(_tableName, Fields.ExcludeSubdirectories_LTH); } }
        public static Field ExtensionList_LTH { get { return new Field(_tableName, Fields.ExtensionList_LTH); } }
        public static Field FirstAction_LTH { get { return new Field(_tableName, Fields.FirstAction_LTH); } }
        public static Field Name_LTH { get { return new Field(_tableName, Fields.Name_LTH); } }
        public static Field Owner_LTH { get { return new Field(_tableName, Fields.Owner_LTH); } }
        public static Field ProtectionTechnology_LTH { get { return new Field(_tableName, Fields.ProtectionTechnology_LTH); } }
        public static Field ScanCategories_LTH { get { return new Field(_tableName, Fields.ScanCategories_LTH); } }
        public static Field SecondAction_LTH { get { return new Field(_tableName, Fields.SecondAction_LTH); } }
        public static Field Value_LTH { get { return new Field(_tableName, Fields.Value_LTH); } }
        public static Field ExpandedValue_LTH { get { return new Field(_tableName, Fields.ExpandedValue_LTH); } }
        public static Field SourceI { get { return new Field(_tableName, Fields.SourceI); } }
        public static Field Source_LTHD { get { return new Field(_tableName, Fields.Source_LTHD); } }

        public EPClientExceptionTbl()
        {
        }
    }
}
