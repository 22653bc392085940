/*
 * Declares the columns of SmrFileTbl and a static Field handle for each. The Fields enum gives
 * every column a FieldType through FieldEnum; FileIdFK is the only foreign key and the only column
 * with FieldIndex.Normal. ToString returns the table name that SmrFile passes to Sql, and each
 * property getter joins that name with one Fields member. The FieldProperty attributes on SmrFile
 * refer to these same members.
 */
using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class SmrFileTbl : Table
    {
        /// <summary>
        /// Members are numbered by position, from RowId at 0 to FileVersion at 15. Inserting or
        /// reordering a member shifts the numbers of every member after it.
        /// </summary>
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
            RowId,

            [FieldEnum(FieldType.ForeignKey, FieldIndex.Normal)]
            FileIdFK,

            /// <summary>
            /// SmrTypeI and SmrType are the integer and text columns that SmrFile.SmrType maps
            /// together. StatusI and Status_LTHD play the same role for SmrFile.Status.
            /// </summary>
            [FieldEnum(FieldType.Integer)]
            SmrTypeI,

            [FieldEnum(FieldType.Text)]
            SmrType,

            [FieldEnum(FieldType.Text)]
            Name,

            [FieldEnum(FieldType.Integer)]
            StatusI,

            [FieldEnum(FieldType.Text)]
            Status_LTHD,

            [FieldEnum(FieldType.Text)]
            SmrTarget,

            [FieldEnum(FieldType.Text)]
            SmrDisposition,

            [FieldEnum(FieldType.Text)]
            SmrReason,

            [FieldEnum(FieldType.Text)]
            SmrRecommendedAction,

            [FieldEnum(FieldType.Text)]
            SmrMD5,

            [FieldEnum(FieldType.Text)]
            SmrSHA256,

            [FieldEnum(FieldType.Text)]
            FileCompany,

            [FieldEnum(FieldType.Text)]
            FileProduct,

            [FieldEnum(FieldType.Text)]
            FileVersion
        };


        private const String _tableName = "SmrFileTbl";

        /// <summary>
        /// Because it is static and new, only SmrFileTbl.ToString() returns the table name. A call
        /// through a base reference runs the inherited method instead.
        /// </summary>
        public static new String ToString()
        {
            return (_tableName);
        }			

        public Fields Columns { get; private set; }
        /// <summary>
        /// Every read creates a new Field; SmrFile.LookupListSorted uses Name to order its query.
        /// </summary>
        public static Field RowId { get { return (new Field(_tableName, Fields.RowId)); } }
        public static Field FileIdFK { get { return (new Field(_tableName, Fields.FileIdFK)); } }
        public static Field SmrTypeI { get { return (new Field(_tableName, Fields.SmrTypeI)); } }
        public static Field SmrType { get { return (new Field(_tableName, Fields.SmrType)); } }
        public static Field Name { get { return (new Field(_tableName, Fields.Name)); } }
        public static Field StatusI { get { return (new Field(_tableName, Fields.StatusI)); } }
        public static Field Status_LTHD { get { return (new Field(_tableName, Fields.Status_LTHD)); } }
        public static Field SmrTarget { get { return (new Field(_tableName, Fields.SmrTarget)); } }
        public static Field SmrDisposition { get { return (new Field(_tableName, Fields.SmrDisposition)); } }
        public static Field SmrReason { get { return (new Field(_tableName, Fields.SmrReason)); } }
        public static Field SmrRecommendedAction { get { return (new Field(_tableName, Fields.SmrRecommendedAction)); } }
        public static Field SmrMD5 { get { return (new Field(_tableName, Fields.SmrMD5)); } }
        public static Field SmrSHA256 { get { return (new Field(_tableName, Fields.SmrSHA256)); } }
        public static Field FileCompany { get { return (new Field(_tableName, Fields.FileCompany)); } }
        public static Field FileProduct { get { return (new Field(_tableName, Fields.FileProduct)); } }
        public static Field FileVersion { get { return (new Field(_tableName, Fields.FileVersion)); } }
   }
}
