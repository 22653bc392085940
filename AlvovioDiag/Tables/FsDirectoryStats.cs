using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Schema for directory statistics: per directory one row for its own files and subdirectories
    /// and, when asked for, one with Recursive set that also counts every descendant.
    /// </summary>
    public class FsDirectoryStatsTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint64, FieldIndex.Index)]
            DirectoryUIDFK,

            [FieldEnum(FieldType.fbool)]
            Recursive_LTHD,

            [FieldEnum(FieldType.fint64)]
            FileCount_LTH,

            [FieldEnum(FieldType.fint64)]
            SubdirCount_LTH,

            [FieldEnum(FieldType.fint64)]
            LargestFileSize_LTH,

            [FieldEnum(FieldType.fint64)]
            TotalFileSize_LTH
        };

        private const String _tableName = "FsDirectoryStatsTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field DirectoryUIDFK { get { return (new Field(_tableName, Fields.DirectoryUIDFK)); } }
        public static Field Recursive_LTHD { get { return (new Field(_tableName, Fields.Recursive_LTHD)); } }
        public static Field FileCount_LTH { get { return (new Field(_tableName, Fields.FileCount_LTH)); } }
        public static Field SubdirCount_LTH { get { return (new Field(_tableName, Fields.SubdirCount_LTH)); } }
        public static Field LargestFileSize_LTH { get { return (new Field(_tableName, Fields.LargestFileSize_LTH)); } }
        public static Field TotalFileSize_LTH { get { return (new Field(_tableName, Fields.TotalFileSize_LTH)); } }
    }

    /// <summary>
    /// One statistics row; the collector fills the counts while it walks the directory and writes
    /// the row with Write.
    /// </summary>
    public class FsDirectoryStats : TableRow<FsDirectoryStats, FsDirectoryStatsTbl>
    {
        [FieldProperty(typeof(FsDirectoryStatsTbl), FsDirectoryStatsTbl.Fields.DirectoryUIDFK)]
        public long DirectoryUID { get; set; }

        [FieldProperty(typeof(FsDirectoryStatsTbl), FsDirectoryStatsTbl.Fields.Recursive_LTHD)]
        public bool Recursive { get; set; }

        [FieldProperty(typeof(FsDirectoryStatsTbl), FsDirectoryStatsTbl.Fields.FileCount_LTH)]
        public long FileCount { get; set; }

        [FieldProperty(typeof(FsDirectoryStatsTbl), FsDirectoryStatsTbl.Fields.SubdirCount_LTH)]
        public long SubdirCount { get; set; }

        [FieldProperty(typeof(FsDirectoryStatsTbl), FsDirectoryStatsTbl.Fields.LargestFileSize_LTH)]
        public long LargestFileSize { get; set; }

        [FieldProperty(typeof(FsDirectoryStatsTbl), FsDirectoryStatsTbl.Fields.TotalFileSize_LTH)]
        public long TotalFileSize { get; set; }
    }
}
