/*
 * Describes the columns of CurrentUserGroupsTbl, with GroupSID_LTH and AccountName_LTH both typed
 * UnicodeString. ToString, called on the type, returns the table name, and each static Field
 * property returns a new Field for one column; CurrentUserGroups maps its properties onto these
 * Fields values.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class CurrentUserGroupsTbl: Table
    {
        private const string _tableName = "CurrentUserGroupsTbl";

        public static new string ToString()
        {
            return(_tableName);
        }

        new public Fields Columns
        {
            get; private set;
        }

        public enum Fields
        {
            [FieldEnumAttribute(FieldType.UnicodeString)]
            GroupSID_LTH,

            [FieldEnumAttribute(FieldType.UnicodeString)]
            AccountName_LTH,
        }

        public static Field GroupSID_LTH
        {
            get{ return (new Field(_tableName, Fields.GroupSID_LTH));}
        }

        public static Field AccountName_LTH
        {
            get{ return (new Field(_tableName, Fields.AccountName_LTH));}
        }
    }
}
