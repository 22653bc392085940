using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Schema for the version resource of collected files: at most one row per file, keyed by the
    /// file's UID in FsFiles.
    /// </summary>
    public class FsFileVersion : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint64, FieldIndex.Primary)]
            FileUIDFK,

            [FieldEnum(FieldType.fstring)]
            FileVersion_LTH,

            [FieldEnum(FieldType.fstring)]
            ProductVersion_LTH,

            [FieldEnum(FieldType.fstring)]
            ProductName_LTH,

            [FieldEnum(FieldType.fstring)]
            CompanyName_LTH,

            [FieldEnum(FieldType.fstring)]
            FileDescription_LTH,

            [FieldEnum(FieldType.fstring)]
            Comments_LTH
        };

        private const String _tableName = "FsFileVersion";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field FileUIDFK { get { return (new Field(_tableName, Fields.FileUIDFK)); } }
        public static Field FileVersion_LTH { get { return (new Field(_tableName, Fields.FileVersion_LTH)); } }
        public static Field ProductVersion_LTH { get { return (new Field(_tableName, Fields.ProductVersion_LTH)); } }
        public static Field ProductName_LTH { get { return (new Field(_tableName, Fields.ProductName_LTH)); } }
        public static Field CompanyName_LTH { get { return (new Field(_tableName, Fields.CompanyName_LTH)); } }
        public static Field FileDescription_LTH { get { return (new Field(_tableName, Fields.FileDescription_LTH)); } }
        public static Field Comments_LTH { get { return (new Field(_tableName, Fields.Comments_LTH)); } }
    }
}
