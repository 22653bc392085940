/*
 * Describes the columns of the CpuLogical table through the Fields enum, whose attributes type
 * four columns as Int32 and AffinityMask_LTH as LongLong. The static ToString gives the table name
 * without an instance. Each static Field property pairs that name with one enum member and returns
 * a new Field on every read, so callers should not count on reference equality between reads.
 */
using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class CpuLogical: Table
    {
        private const string _tableName = "CpuLogical";

        public static new string ToString()
        {
            return(_tableName);
        }

        /// <summary>
        /// Declared with new and typed as this table's Fields enum; its setter is private.
        /// </summary>
        new public Fields Columns
        {
            get; private set;
        }

        public enum Fields
        {
            [FieldEnumAttribute(FieldType.Int32)]
            PackageId_LTH,

            [FieldEnumAttribute(FieldType.Int32)]
            CoreId_LTH,

            [FieldEnumAttribute(FieldType.Int32)]
            SmtId_LTH,

            [FieldEnumAttribute(FieldType.Int32)]
            Group_LTH,

            [FieldEnumAttribute(FieldType.LongLong)]
            AffinityMask_LTH,
        }

        public static Field PackageId_LTH
        {
            get{ return (new Field(_tableName, Fields.PackageId_LTH));}
        }

        public static Field CoreId_LTH
        {
            get{ return (new Field(_tableName, Fields.CoreId_LTH));}
        }

        public static Field SmtId_LTH
        {
            get{ return (new Field(_tableName, Fields.SmtId_LTH));}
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
