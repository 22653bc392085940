/*
 * Declares the schema of the UserSids table: a SID with its domain, its name and an integer SID
 * type, each with a Field handle for queries. No row class is declared here, and no column is
 * indexed.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class UserSids : Table
    {
        ///////////////////////////////////////////////////////////////////
        // Constants

        private const string _tableName = "UserSids";

        public static new string ToString() { return _tableName; }

        public enum Fields
        {
            [FieldEnum(FieldType.TEXT)]
            SID_LTH,
            [FieldEnum(FieldType.TEXT)]
            Domain_LTH,
            [FieldEnum(FieldType.TEXT)]
            Name_LTH,
            /// <summary>
            /// Stored as INTEGER, although its _LTHD suffix matches text columns elsewhere, such as
            /// GroupType_LTHD.
            /// </summary>
            [FieldEnum(FieldType.INTEGER)]
            SidType_LTHD
        }
        public Fields Columns { get; private set; }

        ///////////////////////////////////////////////////////////////////
        // Public properties

        public static Field SID_LTH { get { return new Field(_tableName, Fields.SID_LTH); } }
        public static Field Domain_LTH { get { return new Field(_tableName, Fields.Domain_LTH); } }
        public static Field Name_LTH { get { return new Field(_tableName, Fields.Name_LTH); } }
        public static Field SidType_LTHD { get { return new Field(_tableName, Fields.SidType_LTHD); } }
    }
}
