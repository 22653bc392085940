using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Schema for collected directories: one row per directory, keyed by UID (a hash of the
    /// canonical path). Roots are stored with parent 0.
    /// </summary>
    public class FsDirectories : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint64, FieldIndex.Primary)]
            UID,

            [FieldEnum(FieldType.fint64, FieldIndex.Index)]
            ParentDirectory_LTH,

            [FieldEnum(FieldType.fint64, FieldIndex.Index)]
            Wow64ParentDirectory_LTH,

            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            Path_LTH,

            [FieldEnum(FieldType.fstring)]
            Name_LTH,

            [FieldEnum(FieldType.fstring)]
            ShortName_LTH,

            [FieldEnum(FieldType.fdatetime)]
            TimeCreated_LTH,

            [FieldEnum(FieldType.fdatetime)]
            TimeAccessed_LTH,

            [FieldEnum(FieldType.fdatetime)]
            TimeModified_LTH,

            [FieldEnum(FieldType.fint32)]
            Attributes_LTH,

            [FieldEnum(FieldType.fint32)]
            ReparseTag_LTH,

            /// <summary>
            /// True once every file and subdirectory of the directory has been collected.
            /// </summary>
            [FieldEnum(FieldType.fbool)]
            IsComplete_LTHD,

            [FieldEnum(FieldType.fbool)]
            Exists_LTHD,

            [FieldEnum(FieldType.fint32)]
            Error_LTHD
        };

        private const String _tableName = "FsDirectories";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field UID { get { return (new Field(_tableName, Fields.UID)); } }
        public static Field ParentDirectory_LTH { get { return (new Field(_tableName, Fields.ParentDirectory_LTH)); } }
        public static Field Wow64ParentDirectory_LTH { get { return (new Field(_tableName, Fields.Wow64ParentDirectory_LTH)); } }
        public static Field Path_LTH { get { return (new Field(_tableName, Fields.Path_LTH)); } }
        public static Field Name_LTH { get { return (new Field(_tableName, Fields.Name_LTH)); } }
        public static Field ShortName_LTH { get { return (new Field(_tableName, Fields.ShortName_LTH)); } }
        public static Field TimeCreated_LTH { get { return (new Field(_tableName, Fields.TimeCreated_LTH)); } }
        public static Field TimeAccessed_LTH { get { return (new Field(_tableName, Fields.TimeAccessed_LTH)); } }
        public static Field TimeModified_LTH { get { return (new Field(_tableName, Fields.TimeModified_LTH)); } }
        public static Field Attributes_LTH { get { return (new Field(_tableName, Fields.Attributes_LTH)); } }
        public static Field ReparseTag_LTH { get { return (new Field(_tableName, Fields.ReparseTag_LTH)); } }
        public static Field IsComplete_LTHD { get { return (new Field(_tableName, Fields.IsComplete_LTHD)); } }
        public static Field Exists_LTHD { get { return (new Field(_tableName, Fields.Exists_LTHD)); } }
        public static Field Error_LTHD { get { return (new Field(_tableName, Fields.Error_LTHD)); } }

        /// <summary>
        /// Returns the rows of table U whose directory reference in dirIdField is set (not 0) but
        /// names no collected directory.
        /// </summary>
        public static ICollection<T> GetMissingDirXRefs<T, U>(Db db, Field dirIdField)
            where T : TableRow<T, U>
            where U : Table
        {
            Sql<FsDirectories> dirs = new Sql<FsDirectories>(db);
            dirs.AddField(FsDirectories.UID);

            SqlWhere where = new SqlWhere();
            where.And(dirIdField, SqlWhere.Operator.NotEqual, 0);
            where.And(dirIdField, SqlWhere.Operator.NotIn, dirs);
            return TableRow<T, U>.LookupList(db, where);
        }
    }
}
