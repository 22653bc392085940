using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row per logical drive. Each size is stored twice: the I column holds the byte count and the
    /// other column the same size as display text.
    /// </summary>
    public class FsDriveTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            Name_LTH,

            /// <summary>
            /// Holds a System.IO.DriveType value, e.g. 3 for a fixed disk; Type_LTHD is its text.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            TypeI,

            [FieldEnum(FieldType.fstring)]
            Type_LTHD,

            /// <summary>
            /// Holds a Format value; Format_LTHD is the file system name the drive reports.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            FormatI,

            [FieldEnum(FieldType.fstring)]
            Format_LTHD,

            [FieldEnum(FieldType.fstring)]
            VolumeLabel_LTH,

            [FieldEnum(FieldType.fstring)]
            TotalSize_LTH,

            [FieldEnum(FieldType.fint64)]
            TotalSizeI_LTH,

            [FieldEnum(FieldType.fstring)]
            TotalFreeSpace_LTH,

            [FieldEnum(FieldType.fint64)]
            TotalFreeSpaceI_LTH,

            [FieldEnum(FieldType.fstring)]
            AvailableFreeSpace_LTH,

            [FieldEnum(FieldType.fint64)]
            AvailableFreeSpaceI_LTH
        };

        /// <summary>
        /// File systems a drive can be formatted with. Unknown covers a drive that is not ready
        /// and any file system not listed.
        /// </summary>
        public enum Format
        {
            Unknown		= 0,
            NTFS		= 1,
            FAT			= 2,
            FAT32		= 3,
            exFAT		= 4,
            CDFS		= 5,
            UDF			= 6,
            ReFS		= 7
        };

        private const String _tableName = "FsDriveTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field Name_LTH { get { return (new Field(_tableName, Fields.Name_LTH)); } }
        public static Field TypeI { get { return (new Field(_tableName, Fields.TypeI)); } }
        public static Field Type_LTHD { get { return (new Field(_tableName, Fields.Type_LTHD)); } }
        public static Field FormatI { get { return (new Field(_tableName, Fields.FormatI)); } }
        public static Field Format_LTHD { get { return (new Field(_tableName, Fields.Format_LTHD)); } }
        public static Field VolumeLabel_LTH { get { return (new Field(_tableName, Fields.VolumeLabel_LTH)); } }
        public static Field TotalSize_LTH { get { return (new Field(_tableName, Fields.TotalSize_LTH)); } }
        public static Field TotalSizeI_LTH { get { return (new Field(_tableName, Fields.TotalSizeI_LTH)); } }
        public static Field TotalFreeSpace_LTH { get { return (new Field(_tableName, Fields.TotalFreeSpace_LTH)); } }
        public static Field TotalFreeSpaceI_LTH { get { return (new Field(_tableName, Fields.TotalFreeSpaceI_LTH)); } }
        public static Field AvailableFreeSpace_LTH { get { return (new Field(_tableName, Fields.AvailableFreeSpace_LTH)); } }
        public static Field AvailableFreeSpaceI_LTH { get { return (new Field(_tableName, Fields.AvailableFreeSpaceI_LTH)); } }
    }
}
