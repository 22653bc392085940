/*
 * Maps user-to-group membership rows. Each UserGroups object carries a user, a group, a domain,
 * the scanned machine's name and a group kind, with each property bound by attribute to a
 * UserGroupsTbl column. UserGroupsTbl holds the table name, the Field handles for queries and two
 * text constants for the group kind.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class UserGroups : TableRow<UserGroups, UserGroupsTbl>
    {
        [FieldProperty(typeof(UserGroupsTbl), 
            UserGroupsTbl.Fields.UserName_LTH)]
        public string UserName { get; set; }

        [FieldProperty(typeof(UserGroupsTbl), 
            UserGroupsTbl.Fields.GroupName_LTH)]
        public string GroupName { get; set; }

        [FieldProperty(typeof(UserGroupsTbl), 
            UserGroupsTbl.Fields.DomainName_LTH)]
        public string DomainName { get; set; }

        /// <summary>
        /// Each property names its column in its attribute. Here LocalSystemName comes before
        /// GroupType, although Fields lists GroupType_LTHD first.
        /// </summary>
        [FieldProperty(typeof(UserGroupsTbl), 
            UserGroupsTbl.Fields.LocalSystemName_LTH)]
        public string LocalSystemName { get; set; }

        /// <summary>
        /// This is free text, and nothing here limits it to GroupType_Domain or GroupType_Local.
        /// </summary>
        [FieldProperty(typeof(UserGroupsTbl), 
            UserGroupsTbl.Fields.GroupType_LTHD)]
        public string GroupType { get; set; }
    }

    public class UserGroupsTbl : Table
    {
        ///////////////////////////////////////////////////////////////////
        // Constants

        private const string _tableName = "UserGroupsTbl";

        /// <summary>
        /// These are fixed strings for the two group kinds. As constants they are compiled into the
        /// code that uses them, so changing one means rebuilding that code.
        /// </summary>
        public const string GroupType_Domain 
            = "Domain_Lt";   // Domain group
        public const string GroupType_Local 
            = "Local_Lt";    // Local group on the remote (scanned) system

        public static new string ToString() { return _tableName; }

        ///////////////////////////////////////////////////////////////////
        // Public enums

        public enum Fields
        {
            /// <summary>
            /// All five columns are flagged FieldIndex.LOOKUP, unlike most tables in this folder.
            /// </summary>
            [FieldEnum(FieldType.TEXT, FieldIndex.LOOKUP)]
            UserName_LTH,
            [FieldEnum(FieldType.TEXT, FieldIndex.LOOKUP)]
            GroupName_LTH,
            [FieldEnum(FieldType.TEXT, FieldIndex.LOOKUP)]
            DomainName_LTH,
            [FieldEnum(FieldType.TEXT, FieldIndex.LOOKUP)]
            GroupType_LTHD,
            /// <summary>
            /// This is the name of the local machine (the one being scanned).
            /// </summary>
            [FieldEnum(FieldType.TEXT, FieldIndex.LOOKUP)]
            LocalSystemName_LTH
        }
        public Fields Columns { get; private set; }

        ///////////////////////////////////////////////////////////////////
        // Public properties

        public static Field UserName_LTH { get { return new Field(_tableName, Fields.UserName_LTH); } }
        public static Field GroupName_LTH { get { return new Field(_tableName, Fields.GroupName_LTH); } }
        public static Field DomainName_LTH { get { return new Field(_tableName, Fields.DomainName_LTH); } }
        public static Field LocalSystemName_LTH { get { return new Field(_tableName, Fields.LocalSystemName_LTH); } }
        public static Field GroupType_LTHD { get { return new Field(_tableName, Fields.GroupType_LTHD); } }
    }
}
