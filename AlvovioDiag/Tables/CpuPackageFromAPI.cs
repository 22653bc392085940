/*
 * Describes the columns of the CpuPackageFromAPI table: Id_LTH and Group_LTH as Int32, and
 * AffinityMask_LTH as LongLong. The static ToString returns the table name for use without an
 * instance, and each static Field property returns a new Field that joins that name to its enum
 * member.
 */
using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class CpuPackageFromAPI: Table
    {
        private const string _tableName = "CpuPackageFromAPI";

        public static new string ToString()
        {
            return(_tableName);
        }

        new public Fields Columns
        {
            get; private set;
        }

        /// <summary>
        /// The attribute on each member gives the column's storage type, and adding a column means
        /// adding an enum member and a matching Field property.
        /// </summary>
        public enum Fields
        {
            [FieldEnumAttribute(FieldType.Int32)]
            Id_LTH,

            [FieldEnumAttribute(FieldType.Int32)]
            Group_LTH,

            [FieldEnumAttribute(FieldType.LongLong)]
            AffinityMask_LTH,
        }

        public static Field Id_LTH
        {
            get{ return (new Field(_tableName, Fields.Id_LTH));}
        }

        public static Field Group_LTH
        {
            get{ return (new Field(_tableName, Fields.Group_LTH));}
        }

        public static Field AffinityMask_LTH
        {
            get{ return (new Field(_tableName, Fields.AffinityMask_LTH));}
        }
    }
}
