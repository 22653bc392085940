/*
 * Maps help-link rows: SymHelpLink is a row object whose three properties are bound by attribute
 * to the three columns declared in SymHelpLinksTbl.Fields. SymHelpLinksTbl supplies the table name
 * and a Field handle for each column, for use in queries. The link kind travels as a Key enum
 * value held in the integer Key_LTH column, while the product and the CedId value are held as
 * text.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class SymHelpLink : TableRow<SymHelpLink, SymHelpLinksTbl>
    {
        /// <summary>
        /// Stored through the integer Key_LTH column, so the order of members sets the stored
        /// values. Products register their own entries under their own names for the first two
        /// links (KB search, forums); those names share the values.
        /// </summary>
        public enum Key { SearchKb, BrowseForums, OpenCaseOnline,
            ContactTechSupport, ContactCustomerCare,
            /// <summary>
            /// Counting from zero, ContactTechSupport is stored as 3 and ContactCustomerCare as 4.
            /// Every alias from here on is 0 or 1, so a stored 0 read back equals SearchKb,
            /// DASH_Url, ProductStatus, BeginTests and ProductUri alike, and its printed name may
            /// be any of them.
            /// </summary>
            DASH_Url = SearchKb, PID = BrowseForums,
            ProductStatus = SearchKb, ObiDwnGuid = BrowseForums,
            BeginTests = SearchKb, FinalText = BrowseForums,
            ProductUri = SearchKb, ProductLabel = BrowseForums }

        [FieldPropertyAttribute(typeof(SymHelpLinksTbl), 
            SymHelpLinksTbl.Fields.Key_LTH)]
        public Key WhichLink { get; set; }

        [FieldPropertyAttribute(typeof(SymHelpLinksTbl), 
            SymHelpLinksTbl.Fields.ForProduct_LTHD)]
        public string ForProduct { get; set; }

        [FieldPropertyAttribute(typeof(SymHelpLinksTbl), 
            SymHelpLinksTbl.Fields.CedId_LTH)]
        public string CedId { get; set; }

        public SymHelpLink()
        {
            // A default row starts as the first link kind, with empty strings rather than null in
            // both text columns.
            WhichLink = Key.SearchKb;
            ForProduct = "";
            CedId = "";
        }
 
        /// <summary>
        /// Stores the arguments as given, so unlike the parameterless constructor it keeps null
        /// strings as null.
        /// </summary>
        public SymHelpLink(Key key, string for_product, string ced_id)
        {
            WhichLink = key;
            ForProduct = for_product;
            CedId = ced_id;
        }
    }

    public class SymHelpLinksTbl : Table
    {
        private const string _tableName = "SymHelpLinksTbl";

        public static new string ToString() { return _tableName; }

        public Fields Columns { get; private set; }

        ///////////////////////////////////////////////////////////////////
        // Public enums
        public enum Fields
        {
            [FieldEnumAttribute(FieldType.INTEGER)]
            Key_LTH,
            [FieldEnumAttribute(FieldType.TEXT)]
            ForProduct_LTHD,
            [FieldEnumAttribute(FieldType.TEXT)]
            CedId_LTH
        }

        ///////////////////////////////////////////////////////////////////
        // Public properties

        public static Field Key_LTH { get { return new Field(_tableName, Fields.Key_LTH); } }
        public static Field ForProduct_LTHD { get { return new Field(_tableName, Fields.ForProduct_LTHD); } }
        public static Field CedId_LTH { get { return new Field(_tableName, Fields.CedId_LTH); } }
    }
}
