/*
 * Declares the schema of SyvenorDefRegTbl: four columns that tie a definition type and a product
 * name to a directory key and a registry value key, plus a Field handle for each column. Only
 * DefTypeIFK is flagged as a lookup index, and the other three columns have none.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class SyvenorDefRegTbl : Table
    {
        ///////////////////////////////////////////////////////////////////
        // Constants

        private const string _tableName = "SyvenorDefRegTbl";

        public static new string ToString() { return _tableName; }

        ///////////////////////////////////////////////////////////////////
        // Public enums

        public enum Fields
        {
            [FieldEnum(FieldType.INTEGER, FieldIndex.LOOKUP)]
            DefTypeIFK,
            [FieldEnum(FieldType.TEXT)]
            Product_LTH,
            [FieldEnum(FieldType.LONG)]
            DirUidFK,
            [FieldEnum(FieldType.LONG)]
            RegValueIdFK
        }
        public Fields Columns { get; private set; }

        ///////////////////////////////////////////////////////////////////
        // Public properties

        public static Field DefTypeIFK { get { return new Field(_tableName, Fields.DefTypeIFK); } }
        /// <summary>
        /// Each getter returns a new Field built from the table name and the column enum, so
        /// callers get a fresh handle on every access.
        /// </summary>
        public static Field Product_LTH { get { return new Field(_tableName, Fields.Product_LTH); } }
        public static Field DirUidFK { get { return new Field(_tableName, Fields.DirUidFK); } }
        public static Field RegValueIdFK { get { return new Field(_tableName, Fields.RegValueIdFK); } }
    }
}
