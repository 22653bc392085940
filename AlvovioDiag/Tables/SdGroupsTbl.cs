using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Group names that scripts attach to collected items (files, registry keys and values), so
    /// views can list the items of a group. One row per item and group.
    /// </summary>
    public class SdGroupsTbl : Table
    {
        public enum ItemType
        {
            File = 1,
            RegistryKey = 2,
            RegistryValue = 3
        }

        public enum Fields
        {
            /// <summary>
            /// ItemType value of the item.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            TypeI_LTHD,

            /// <summary>
            /// UID of the item in its own table (FsFiles, RegistryKeyTbl or RegistryValueTbl).
            /// </summary>
            [FieldEnum(FieldType.fint64, FieldIndex.Index)]
            ItemUID_LTH,

            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            Group_LTH
        };

        private const String _tableName = "SdGroupsTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field TypeI_LTHD { get { return (new Field(_tableName, Fields.TypeI_LTHD)); } }
        public static Field ItemUID_LTH { get { return (new Field(_tableName, Fields.ItemUID_LTH)); } }
        public static Field Group_LTH { get { return (new Field(_tableName, Fields.Group_LTH)); } }

        /// <summary>
        /// Adds one row per group for the item; a null or empty list adds nothing.
        /// </summary>
        public static void AddGroupsForItem(Db db, ItemType type, long uid, ICollection<string> groups)
        {
            if (groups == null)
                return;
            foreach (string group in groups)
            {
                if (string.IsNullOrEmpty(group))
                    continue;
                Sql<SdGroupsTbl> sql = new Sql<SdGroupsTbl>(db);
                sql.AddField(SdGroupsTbl.TypeI_LTHD, (int)type);
                sql.AddField(SdGroupsTbl.ItemUID_LTH, uid);
                sql.AddField(SdGroupsTbl.Group_LTH, group);
                sql.Insert(DbException.Throw.Yes);
            }
        }
    }
}
