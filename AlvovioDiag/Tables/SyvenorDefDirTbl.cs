using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Table schema for the definition directories collected for a definition type, one row per
    /// directory.
    /// </summary>
    public class SyvenorDefDirTbl : Table
    {
        ///////////////////////////////////////////////////////////////////
        // Constants

        private const string _tableName = "SyvenorDefDirTbl";

        /// <summary>
        /// Static replacement for the inherited ToString, returning the table name.
        /// </summary>
        public static new string ToString() { return _tableName; }

        ///////////////////////////////////////////////////////////////////
        // Public enums

        /// <summary>
        /// Where the directory was found: the current or the prior definitions of the product, a
        /// folder listed in usage.dat, an installer, a distribution folder, or one gathered for
        /// support. Current and LastDefs are the names the readers use; CurDefs and LastDefs are
        /// the keys of definfo.dat, which HawkingDef parses by these names.
        /// </summary>
        public enum Type
        {
            CurrentDefs,
            PriorDefs,
            Usage,
            Installer,
            DefsDist,
            ForSupport,
            Current = CurrentDefs,
            LastDefs = PriorDefs,
            CurDefs = CurrentDefs,
        }

        public enum Fields
        {
            /// <summary>
            /// Links the directory to its rows in SyvenorDefDirStatusTbl.
            /// </summary>
            [FieldEnum(FieldType.TEXT, FieldIndex.LOOKUP)]
            Guid,
            /// <summary>
            /// Indexed because directories are looked up by definition type.
            /// </summary>
            [FieldEnum(FieldType.INTEGER, FieldIndex.LOOKUP)]
            DefTypeIFK,
            /// <summary>
            /// A Type value, and HawkingType_LTH its text.
            /// </summary>
            [FieldEnum(FieldType.INTEGER)]
            HawkingTypeI,
            [FieldEnum(FieldType.TEXT)]
            HawkingType_LTH,
            [FieldEnum(FieldType.LONG)]
            DirUidFK
        }
        public Fields Columns { get; private set; }

        ///////////////////////////////////////////////////////////////////
        // Public properties

        public static Field Guid { get { return new Field(_tableName, Fields.Guid); } }
        public static Field DefTypeIFK { get { return new Field(_tableName, Fields.DefTypeIFK); } }
        public static Field HawkingTypeI { get { return new Field(_tableName, Fields.HawkingTypeI); } }
        public static Field HawkingType_LTH { get { return new Field(_tableName, Fields.HawkingType_LTH); } }
        public static Field DirUidFK { get { return new Field(_tableName, Fields.DirUidFK); } }
    }
}
