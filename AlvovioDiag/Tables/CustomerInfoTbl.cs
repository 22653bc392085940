using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// The customer's details given when a report is saved; the last row written is the current
    /// one.
    /// </summary>
    public class CustomerInfoTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
            RowId,

            [FieldEnum(FieldType.Text)]
            Name_LTH,

            [FieldEnum(FieldType.Text)]
            Company_LTH,

            [FieldEnum(FieldType.Text)]
            Case_LTH,

            [FieldEnum(FieldType.Text)]
            Contact_LTH,

            [FieldEnum(FieldType.Text)]
            Issue_LTH,
        };

        private const String _tableName = "CustomerInfoTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }
        public static Field RowId { get { return (new Field(_tableName, Fields.RowId)); } }
        public static Field Name_LTH { get { return (new Field(_tableName, Fields.Name_LTH)); } }
        public static Field Company_LTH { get { return (new Field(_tableName, Fields.Company_LTH)); } }
        public static Field Case_LTH { get { return (new Field(_tableName, Fields.Case_LTH)); } }
        public static Field Contact_LTH { get { return (new Field(_tableName, Fields.Contact_LTH)); } }
        public static Field Issue_LTH { get { return (new Field(_tableName, Fields.Issue_LTH)); } }
    }
}
