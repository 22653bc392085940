using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Maps a collected file (FsFiles.UID) to the path of its copy inside the session's Files.7z
    /// archive.
    /// </summary>
    public class FsFile7zMap : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint64, FieldIndex.Primary)]
            FileUID_LTH,

            [FieldEnum(FieldType.fstring)]
            PathIn7z_LTH
        };

        private const String _tableName = "FsFile7zMap";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field FileUID_LTH { get { return (new Field(_tableName, Fields.FileUID_LTH)); } }
        public static Field PathIn7z_LTH { get { return (new Field(_tableName, Fields.PathIn7z_LTH)); } }
    }
}
