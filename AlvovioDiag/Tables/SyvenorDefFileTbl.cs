/*
 * Declares the schema of the SyvenorDefFileTbl table: the column list with its types and index
 * flags, a Field handle for each column for queries, and the Sha1Status values that describe a
 * file's hash check. Nothing here reads or writes rows. The table name constant feeds both the
 * static ToString and every Field handle.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class SyvenorDefFileTbl : Table
    {
        ///////////////////////////////////////////////////////////////////
        // Constants

        private const string _tableName = "SyvenorDefFileTbl";

        public static new string ToString() { return _tableName; }

        ///////////////////////////////////////////////////////////////////
        // Public enums

        public enum Sha1Status
        {
            /// <summary>
            /// The base values run from 0 to 3 (Ok, Error, Sha1NotAvailable, FileNotPresent). Every
            /// later name is an alias, so CHANGED equals Error at 1 and DELETED equals
            /// FileNotPresent at 3, and a comparison cannot tell an alias from its base.
            /// </summary>
            Ok,
            Error,
            Sha1NotAvailable,
            FileNotPresent,
            OK = Ok,
            ValidSha1Found = Ok,
            CHANGED = Error,
            NOT_PRESENT = Sha1NotAvailable,
            DELETED = FileNotPresent
        }

        public enum Fields
        {
            /// <summary>
            /// Only the two long keys and the three boolean flags below carry FieldIndex.LOOKUP.
            /// The hash, status and text columns are declared with no index argument.
            /// </summary>
            [FieldEnum(FieldType.LONG, FieldIndex.LOOKUP)]
            DirUidFK,
            [FieldEnum(FieldType.LONG, FieldIndex.LOOKUP)]
            FileUidFK,
            [FieldEnum(FieldType.BOOLEAN, FieldIndex.LOOKUP)]
            InDir,
            [FieldEnum(FieldType.BOOLEAN, FieldIndex.LOOKUP)]
            InCat,
            [FieldEnum(FieldType.BOOLEAN, FieldIndex.LOOKUP)]
            InVGrd,
            [FieldEnum(FieldType.TEXT)]
            VGrdSha1,
            [FieldEnum(FieldType.INTEGER)]
            Sha1StatusI,
            [FieldEnum(FieldType.TEXT)]
            Sha1Status_LTH,
            [FieldEnum(FieldType.TEXT)]
            CatSections,
            [FieldEnum(FieldType.TEXT)]
            Source
        }
        public Fields Columns { get; private set; }

        ///////////////////////////////////////////////////////////////////
        // Public properties

        public static Field DirUidFK { get { return new Field(_tableName, Fields.DirUidFK); } }
        /// <summary>
        /// Like DirUidFK above, each getter builds a new Field from the table name and enum member
        /// on every access, so two reads give two distinct objects.
        /// </summary>
        public static Field FileUidFK { get { return new Field(_tableName, Fields.FileUidFK); } }
        public static Field InDir { get { return new Field(_tableName, Fields.InDir); } }
        public static Field InCat { get { return new Field(_tableName, Fields.InCat); } }
        public static Field InVGrd { get { return new Field(_tableName, Fields.InVGrd); } }
        public static Field VGrdSha1 { get { return new Field(_tableName, Fields.VGrdSha1); } }
        public static Field Sha1StatusI { get { return new Field(_tableName, Fields.Sha1StatusI); } }
        public static Field Sha1Status_LTH { get { return new Field(_tableName, Fields.Sha1Status_LTH); } }
        public static Field CatSections { get { return new Field(_tableName, Fields.CatSections); } }
        public static Field Source { get { return new Field(_tableName, Fields.Source); } }
    }
}
