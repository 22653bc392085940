using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Table schema for the check of a definition directory for one OS architecture: the files
    /// the catalog sections require that are missing or corrupted.
    /// </summary>
    public class SyvenorDefDirStatusTbl : Table
    {
        ///////////////////////////////////////////////////////////////////
        // Constants

        private const string _tableName = "SyvenorDefDirStatusTbl";

        /// <summary>
        /// Static replacement for the inherited ToString, returning the table name.
        /// </summary>
        public static new string ToString() { return _tableName; }

        ///////////////////////////////////////////////////////////////////
        // Public enums

        public enum Fields
        {
            /// <summary>
            /// The Guid of the directory row in SyvenorDefDirTbl.
            /// </summary>
            [FieldEnum(FieldType.TEXT, FieldIndex.LOOKUP)]
            GuidFK,
            [FieldEnum(FieldType.TEXT)]
            OsArch,
            /// <summary>
            /// File names joined with commas.
            /// </summary>
            [FieldEnum(FieldType.TEXT)]
            MissingFiles,
            [FieldEnum(FieldType.INTEGER)]
            MissingCnt,
            [FieldEnum(FieldType.TEXT)]
            CorruptedFiles,
            [FieldEnum(FieldType.INTEGER)]
            CorruptedCnt,
            /// <summary>
            /// The catalog sections checked, joined with commas.
            /// </summary>
            [FieldEnum(FieldType.TEXT)]
            Sections
        }
        public Fields Columns { get; private set; }

        ///////////////////////////////////////////////////////////////////
        // Public properties

        public static Field GuidFK { get { return new Field(_tableName, Fields.GuidFK); } }
        public static Field OsArch { get { return new Field(_tableName, Fields.OsArch); } }
        public static Field MissingFiles { get { return new Field(_tableName, Fields.MissingFiles); } }
        public static Field MissingCnt { get { return new Field(_tableName, Fields.MissingCnt); } }
        public static Field CorruptedFiles { get { return new Field(_tableName, Fields.CorruptedFiles); } }
        public static Field CorruptedCnt { get { return new Field(_tableName, Fields.CorruptedCnt); } }
        public static Field Sections { get { return new Field(_tableName, Fields.Sections); } }
    }
}
