/*
 * Describes the columns of the CpuCoreFromAPI table: an Int32 Group_LTH and a LongLong
 * AffinityMask_LTH, each typed through FieldEnumAttribute. Called on the type, ToString returns
 * the table name, and each static Field property builds a fresh Field from that name and its enum
 * member on every read.
 */
using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class CpuCoreFromAPI: Table
    {
        private const string _tableName = "CpuCoreFromAPI";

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
            [FieldEnumAttribute(FieldType.Int32)]
            Group_LTH,

            [FieldEnumAttribute(FieldType.LongLong)]
            AffinityMask_LTH,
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
