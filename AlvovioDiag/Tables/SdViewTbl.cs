using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Stored views: the viewer that displays a view, and the view's object as XML with the
    /// assembly file that defines its class.
    /// </summary>
    public class SdViewTbl : Table
    {
        private const String _tableName = "SdViewTbl";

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
                 DisplayedBy,
            [FieldEnum(FieldType.STR)]
                 XmlAssembly,
            [FieldEnum(FieldType.STR)]
                 XmlClass,
            [FieldEnum(FieldType.STR)]
                 XmlObject,
            [FieldEnum(FieldType.STR)]
                 Source
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field DisplayedBy { get { return new Field(_tableName, Fields.DisplayedBy); } }
        public static Field XmlAssembly { get { return new Field(_tableName, Fields.XmlAssembly); } }
        public static Field XmlClass { get { return new Field(_tableName, Fields.XmlClass); } }
        public static Field XmlObject { get { return new Field(_tableName, Fields.XmlObject); } }
        public static Field Source { get { return new Field(_tableName, Fields.Source); } }

        public SdViewTbl()
        {
        }
    }
}
