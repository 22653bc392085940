using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Details of one unicast address of a network adapter; NicIpIdFK_LTH matches the IdFK_LTH of its
    /// NicIpTbl row.
    /// </summary>
    public class NicIpAddressTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring, FieldIndex.Index)]
            NicIpIdFK_LTH,

            [FieldEnum(FieldType.fstring)]
            IPv4Mask_LTH,

            /// <summary>
            /// Holds a System.Net.NetworkInformation.PrefixOrigin value, e.g. 3 for an address from DHCP.
            /// </summary>
            [FieldEnum(FieldType.fint32)]
            PrefixOriginI,

            [FieldEnum(FieldType.fstring)]
            PrefixOrigin_LTHD,

            /// <summary>
            /// When the DHCP lease ends.
            /// </summary>
            [FieldEnum(FieldType.fdatetime)]
            DhcpLeaseDate_LTH
        };

        private const String _tableName = "NicIpAddressTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field NicIpIdFK_LTH { get { return (new Field(_tableName, Fields.NicIpIdFK_LTH)); } }
        public static Field IPv4Mask_LTH { get { return (new Field(_tableName, Fields.IPv4Mask_LTH)); } }
        public static Field PrefixOriginI { get { return (new Field(_tableName, Fields.PrefixOriginI)); } }
        public static Field PrefixOrigin_LTHD { get { return (new Field(_tableName, Fields.PrefixOrigin_LTHD)); } }
        public static Field DhcpLeaseDate_LTH { get { return (new Field(_tableName, Fields.DhcpLeaseDate_LTH)); } }
    }
}
