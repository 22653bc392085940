/*
 * Declares the schema of the TextFiles table, with five columns keyed by a long file UID and
 * holding product, description, miscellaneous and group text, plus a Field handle for each column
 * for queries. No row class and no index flag is declared for it here.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class TextFiles : Table
    {
        ///////////////////////////////////////////////////////////////////
        // Constants
        private const string _tableName = "TextFiles";

        public static new string ToString() { return _tableName; }

        ///////////////////////////////////////////////////////////////////
        // Public enums
        public enum Fields
        {
            /// <summary>
            /// This is the only numeric column: FileUID_LTH is a LONG, although it shares the _LTH
            /// suffix with the TEXT columns below.
            /// </summary>
            [FieldEnumAttribute(FieldType.LONG)]
            FileUID_LTH,
            [FieldEnumAttribute(FieldType.TEXT)]
            Product_LTH,
            [FieldEnumAttribute(FieldType.TEXT)]
            Description_LTH,
            [FieldEnumAttribute(FieldType.TEXT)]
            Misc_LTH,
            [FieldEnumAttribute(FieldType.TEXT)]
            Groups_LTH
        }
        public Fields Columns { get; private set; }

        ///////////////////////////////////////////////////////////////////
        // Public properties
        public static Field FileUID_LTH { get { return new Field(_tableName, Fields.FileUID_LTH); } }
        public static Field Product_LTH { get { return new Field(_tableName, Fields.Product_LTH); } }
        public static Field Description_LTH { get { return new Field(_tableName, Fields.Description_LTH); } }
        public static Field Misc_LTH { get { return new Field(_tableName, Fields.Misc_LTH); } }
        public static Field Groups_LTH { get { return new Field(_tableName, Fields.Groups_LTH); } }
    }
}
