using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One row with the computer's global IP settings (host name, domain, NetBIOS node type, WINS
    /// proxy), as ScNics stores them for the IP configuration report.
    /// </summary>
    public class NicGlobalTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring)]
            HostName_LTH,

            [FieldEnum(FieldType.fstring)]
            DomainName_LTH,

            [FieldEnum(FieldType.fstring)]
            DhcpScopeName_LTH,

            /// <summary>
            /// Name of a System.Net.NetworkInformation.NetBiosNodeType value, e.g. "Hybrid".
            /// </summary>
            [FieldEnum(FieldType.fstring)]
            NodeType_LTH,

            [FieldEnum(FieldType.fbool)]
            IsWinsProxy_LTH
        };

        private const String _tableName = "NicGlobalTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field HostName_LTH { get { return (new Field(_tableName, Fields.HostName_LTH)); } }
        public static Field DomainName_LTH { get { return (new Field(_tableName, Fields.DomainName_LTH)); } }
        public static Field DhcpScopeName_LTH { get { return (new Field(_tableName, Fields.DhcpScopeName_LTH)); } }
        public static Field NodeType_LTH { get { return (new Field(_tableName, Fields.NodeType_LTH)); } }
        public static Field IsWinsProxy_LTH { get { return (new Field(_tableName, Fields.IsWinsProxy_LTH)); } }
    }
}
