using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Domain groups of the account logged on at this workstation, as its logon server reports them.
    /// </summary>
    public class DomainGroupsTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring)]
            Type_LTH,

            [FieldEnum(FieldType.fstring)]
            Server_LTH,

            [FieldEnum(FieldType.fstring)]
            Name_LTH,

            [FieldEnum(FieldType.fstring)]
            Comment_LTH,

            [FieldEnum(FieldType.fint64)]
            GroupId_LTH,

            /// <summary>
            /// The SE_GROUP attribute bits; Attribute_LTH lists their names.
            /// </summary>
            [FieldEnum(FieldType.fint64)]
            AttributeI_LTH,

            [FieldEnum(FieldType.fstring)]
            Attribute_LTH
        };

        private const String _tableName = "DomainGroupsTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field Type_LTH { get { return (new Field(_tableName, Fields.Type_LTH)); } }
        public static Field Server_LTH { get { return (new Field(_tableName, Fields.Server_LTH)); } }
        public static Field Name_LTH { get { return (new Field(_tableName, Fields.Name_LTH)); } }
        public static Field Comment_LTH { get { return (new Field(_tableName, Fields.Comment_LTH)); } }
        public static Field GroupId_LTH { get { return (new Field(_tableName, Fields.GroupId_LTH)); } }
        public static Field AttributeI_LTH { get { return (new Field(_tableName, Fields.AttributeI_LTH)); } }
        public static Field Attribute_LTH { get { return (new Field(_tableName, Fields.Attribute_LTH)); } }
    }
}
