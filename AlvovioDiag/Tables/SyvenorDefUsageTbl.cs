/*
 * Declares the schema of SyvenorDefUsageTbl, which has the first three columns of SyvenorDefRegTbl
 * (definition type, product text and directory key) but not its registry value key, plus a Field
 * handle for each. As in that table, only DefTypeIFK is flagged for lookup.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class SyvenorDefUsageTbl : Table
    {
        ///////////////////////////////////////////////////////////////////
        // Constants

        private const string _tableName = "SyvenorDefUsageTbl";

        /// <summary>
        /// The method is static, so SyvenorDefUsageTbl.ToString() yields the table name without
        /// needing an instance.
        /// </summary>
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
            DirUidFK
        }
        public Fields Columns { get; private set; }

        ///////////////////////////////////////////////////////////////////
        // Public properties

        public static Field DefTypeIFK { get { return new Field(_tableName, Fields.DefTypeIFK); } }
        public static Field Product_LTH { get { return new Field(_tableName, Fields.Product_LTH); } }
        public static Field DirUidFK { get { return new Field(_tableName, Fields.DirUidFK); } }
    }
}
