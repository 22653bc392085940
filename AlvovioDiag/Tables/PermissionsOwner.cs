using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Security descriptors of collected files, directories and registry keys: one row per item,
    /// found by item type (Os.FileType) and the item's UID in its own table.
    /// </summary>
    public class PermissionsOwner : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint64, FieldIndex.Index)]
            ItemUID_LTH,

            /// <summary>
            /// Os.FileType value of the item.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            ItemType_LTHD,

            /// <summary>
            /// SID of the owner.
            /// </summary>
            [FieldEnum(FieldType.fstring)]
            Owner_LTH,

            /// <summary>
            /// SID of the primary group.
            /// </summary>
            [FieldEnum(FieldType.fstring)]
            Group_LTH,

            /// <summary>
            /// Owner, group and access list in SDDL form.
            /// </summary>
            [FieldEnum(FieldType.fstring)]
            Sddl_LTH
        };

        private const String _tableName = "PermissionsOwner";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field ItemUID_LTH { get { return (new Field(_tableName, Fields.ItemUID_LTH)); } }
        public static Field ItemType_LTHD { get { return (new Field(_tableName, Fields.ItemType_LTHD)); } }
        public static Field Owner_LTH { get { return (new Field(_tableName, Fields.Owner_LTH)); } }
        public static Field Group_LTH { get { return (new Field(_tableName, Fields.Group_LTH)); } }
        public static Field Sddl_LTH { get { return (new Field(_tableName, Fields.Sddl_LTH)); } }
    }
}
