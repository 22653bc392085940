using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Schema for collected files: one row per file, keyed by UID (a hash of the native path), with
    /// its parent directories, attributes, hashes and the blob ids of its collected contents.
    /// </summary>
    public class FsFiles : Table
    {
        /// <summary>
        /// Format of collected contents. Text and HTML are flags and may be combined; every other
        /// name reads the raw contents. Only HTML selects the separately stored HTML blob.
        /// </summary>
        [Flags]
        public enum FormatType
        {
            Raw = 0,
            Text = 1,
            HTML = 2,

            AsIs = Raw,
            Binary = Raw,
            TEXTFILE = Text,
            Lines = Text,
            LF = Text,
            Html = HTML,
            HtmlDecoded = HTML
        }

        public enum Fields
        {
            [FieldEnum(FieldType.fint64, FieldIndex.Primary)]
            UID,

            [FieldEnum(FieldType.fint64, FieldIndex.Index)]
            ParentDirectory_LTH,

            [FieldEnum(FieldType.fint64, FieldIndex.Index)]
            Wow64ParentDirectory_LTH,

            [FieldEnum(FieldType.fstring)]
            Filename_LTH,

            [FieldEnum(FieldType.fstring)]
            Extension_LTH,

            [FieldEnum(FieldType.fstring)]
            ShortName_LTH,

            [FieldEnum(FieldType.fdatetime)]
            TimeCreated_LTH,

            [FieldEnum(FieldType.fdatetime)]
            TimeAccessed_LTH,

            [FieldEnum(FieldType.fdatetime)]
            TimeModified_LTH,

            [FieldEnum(FieldType.fint64)]
            Size_LTH,

            [FieldEnum(FieldType.fint32)]
            Attributes_LTH,

            [FieldEnum(FieldType.fint32)]
            ReparseTag_LTH,

            [FieldEnum(FieldType.fbool)]
            Exists_LTHD,

            [FieldEnum(FieldType.fint32)]
            Error_LTHD,

            /// <summary>
            /// Blob id of the collected contents; 0 when none were collected.
            /// </summary>
            [FieldEnum(FieldType.fint64)]
            Contents_LTH,

            /// <summary>
            /// Blob id of the HTML rendering of the contents; 0 when there is none.
            /// </summary>
            [FieldEnum(FieldType.fint64)]
            ContentsHtml,

            [FieldEnum(FieldType.fint32)]
            FormatTypeI,

            [FieldEnum(FieldType.fint32)]
            ContentsPart_LTHD,

            [FieldEnum(FieldType.fstring)]
            MD5_LTH,

            [FieldEnum(FieldType.fstring)]
            SHA1_LTH,

            [FieldEnum(FieldType.fstring)]
            SHA256_LTH,

            [FieldEnum(FieldType.fbool)]
            IsProtected_LTH,

            [FieldEnum(FieldType.fint32)]
            ExecutableFileType_LTHD,

            [FieldEnum(FieldType.fint32)]
            SigStatusI
        };

        private const String _tableName = "FsFiles";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field UID { get { return (new Field(_tableName, Fields.UID)); } }
        public static Field ParentDirectory_LTH { get { return (new Field(_tableName, Fields.ParentDirectory_LTH)); } }
        public static Field Wow64ParentDirectory_LTH { get { return (new Field(_tableName, Fields.Wow64ParentDirectory_LTH)); } }
        public static Field Filename_LTH { get { return (new Field(_tableName, Fields.Filename_LTH)); } }
        public static Field Extension_LTH { get { return (new Field(_tableName, Fields.Extension_LTH)); } }
        public static Field ShortName_LTH { get { return (new Field(_tableName, Fields.ShortName_LTH)); } }
        public static Field TimeCreated_LTH { get { return (new Field(_tableName, Fields.TimeCreated_LTH)); } }
        public static Field TimeAccessed_LTH { get { return (new Field(_tableName, Fields.TimeAccessed_LTH)); } }
        public static Field TimeModified_LTH { get { return (new Field(_tableName, Fields.TimeModified_LTH)); } }
        public static Field Size_LTH { get { return (new Field(_tableName, Fields.Size_LTH)); } }
        public static Field Attributes_LTH { get { return (new Field(_tableName, Fields.Attributes_LTH)); } }
        public static Field ReparseTag_LTH { get { return (new Field(_tableName, Fields.ReparseTag_LTH)); } }
        public static Field Exists_LTHD { get { return (new Field(_tableName, Fields.Exists_LTHD)); } }
        public static Field Error_LTHD { get { return (new Field(_tableName, Fields.Error_LTHD)); } }
        public static Field Contents_LTH { get { return (new Field(_tableName, Fields.Contents_LTH)); } }
        public static Field ContentsHtml { get { return (new Field(_tableName, Fields.ContentsHtml)); } }
        public static Field FormatTypeI { get { return (new Field(_tableName, Fields.FormatTypeI)); } }
        public static Field ContentsPart_LTHD { get { return (new Field(_tableName, Fields.ContentsPart_LTHD)); } }
        public static Field MD5_LTH { get { return (new Field(_tableName, Fields.MD5_LTH)); } }
        public static Field SHA1_LTH { get { return (new Field(_tableName, Fields.SHA1_LTH)); } }
        public static Field SHA256_LTH { get { return (new Field(_tableName, Fields.SHA256_LTH)); } }
        public static Field IsProtected_LTH { get { return (new Field(_tableName, Fields.IsProtected_LTH)); } }
        public static Field ExecutableFileType_LTHD { get { return (new Field(_tableName, Fields.ExecutableFileType_LTHD)); } }
        public static Field SigStatusI { get { return (new Field(_tableName, Fields.SigStatusI)); } }

        /// <summary>
        /// Adds to a view the columns that describe the file each row refers to through
        /// fileIdField: its directory and name, and with allColumns also its size, time, version
        /// and company. The joins are left joins, so rows without a collected file stay in the
        /// view with empty file columns.
        /// </summary>
        public static void DisplayFileColumns(SqlInst sql, Field fileIdField, bool allColumns)
        {
            sql.Join(SqlInst.JoinType.Left, FsFiles.UID, fileIdField);
            sql.Join(SqlInst.JoinType.Left, FsDirectories.UID, FsFiles.ParentDirectory_LTH);
            sql.AddField(FsDirectories.Path_LTH);
            sql.AddField(FsFiles.Filename_LTH);
            if (allColumns)
            {
                sql.Join(SqlInst.JoinType.Left, FsFileVersion.FileUIDFK, FsFiles.UID);
                sql.AddField(FsFiles.Size_LTH);
                sql.AddField(FsFiles.TimeModified_LTH);
                sql.AddField(FsFileVersion.FileVersion_LTH);
                sql.AddField(FsFileVersion.CompanyName_LTH);
            }
        }

        /// <summary>
        /// Returns the rows of table U whose file reference in fileIdField is set (not 0) but names
        /// no collected file.
        /// </summary>
        public static ICollection<T> GetMissingFileXRefs<T, U>(Db db, Field fileIdField)
            where T : TableRow<T, U>
            where U : Table
        {
            Sql<FsFiles> files = new Sql<FsFiles>(db);
            files.AddField(FsFiles.UID);

            SqlWhere where = new SqlWhere();
            where.And(fileIdField, SqlWhere.Operator.NotEqual, 0);
            where.And(fileIdField, SqlWhere.Operator.NotIn, files);
            return TableRow<T, U>.LookupList(db, where);
        }
    }
}
