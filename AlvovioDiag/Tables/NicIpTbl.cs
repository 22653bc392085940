using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Addresses of a network adapter: its own addresses and its gateways and DHCP, DNS and WINS
    /// servers. A server row has the adapter id in IdFK_LTH; an address row has the adapter id followed
    /// by a dot and the address number, which NicIpAddressTbl refers to.
    /// </summary>
    public class NicIpTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            IdFK_LTH,

            [FieldEnum(FieldType.fint32)]
            TypeI,

            [FieldEnum(FieldType.fstring)]
            Type_LTHD,

            [FieldEnum(FieldType.fstring)]
            Address_LTH
        };

        /// <summary>
        /// What an address row is. Unicast rows are the adapter's own addresses.
        /// </summary>
        public enum Type
        {
            Gateway		= 0,
            DhcpServer	= 1,
            DnsServer	= 2,
            Unicast		= 3,
            WinsServer	= 4,
            Anycast		= 5,
            Multicast	= 6
        };

        private const String _tableName = "NicIpTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field IdFK_LTH { get { return (new Field(_tableName, Fields.IdFK_LTH)); } }
        public static Field TypeI { get { return (new Field(_tableName, Fields.TypeI)); } }
        public static Field Type_LTHD { get { return (new Field(_tableName, Fields.Type_LTHD)); } }
        public static Field Address_LTH { get { return (new Field(_tableName, Fields.Address_LTH)); } }
    }
}
