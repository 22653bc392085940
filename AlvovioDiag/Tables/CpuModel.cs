/*
 * Describes the columns of the CpuModel table: LogicalCPUCount_LTH and MHz_LTH as Int32, and
 * Model_LTH as UnicodeString. The static ToString returns the table name, and every read of a
 * static Field property builds a new Field from that name and the matching enum member.
 */
using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class CpuModel: Table
    {
        private const string _tableName = "CpuModel";

        public static new string ToString()
        {
            return(_tableName);
        }

        /// <summary>
        /// Uses new to declare a Columns member typed as this table's Fields enum, with a private
        /// setter.
        /// </summary>
        new public Fields Columns
        {
            get; private set;
        }

        public enum Fields
        {
            [FieldEnumAttribute(FieldType.Int32)]
            LogicalCPUCount_LTH,

            [FieldEnumAttribute(FieldType.Int32)]
            MHz_LTH,

            [FieldEnumAttribute(FieldType.UnicodeString)]
            Model_LTH,
        }

        public static Field LogicalCPUCount_LTH
        {
            get{ return (new Field(_tableName, Fields.LogicalCPUCount_LTH));}
        }

        public static Field MHz_LTH
        {
            get{ return (new Field(_tableName, Fields.MHz_LTH));}
        }

        public static Field Model_LTH
        {
            get{ return (new Field(_tableName, Fields.Model_LTH));}
        }
    }
}
