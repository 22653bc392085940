using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Flow documents of the scan: the XAML template a product or collector wrote, and in
    /// FlowDoc the document built from it by the FlowDoc3 class named in CreateClass.
    /// </summary>
    public class SdFlowDocTbl : Table
    {
        private const String _tableName = "SdFlowDocTbl";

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
                 Name,
            [FieldEnum(FieldType.STR, FieldIndex.MULTIPLE)]
                 ShortName,
            [FieldEnum(FieldType.STR)]
                 Source,
            [FieldEnum(FieldType.STR)]
                 CreateClass,
            [FieldEnum(FieldType.STR)]
                 Xaml,
            [FieldEnum(FieldType.STR)]
                 FlowDoc
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field Name { get { return new Field(_tableName, Fields.Name); } }
        public static Field ShortName { get { return new Field(_tableName, Fields.ShortName); } }
        public static Field Source { get { return new Field(_tableName, Fields.Source); } }
        public static Field CreateClass { get { return new Field(_tableName, Fields.CreateClass); } }
        public static Field Xaml { get { return new Field(_tableName, Fields.Xaml); } }
        public static Field FlowDoc { get { return new Field(_tableName, Fields.FlowDoc); } }

        public SdFlowDocTbl()
        {
        }
    }
}
