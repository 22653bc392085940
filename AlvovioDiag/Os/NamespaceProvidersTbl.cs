using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Os
{
    /// <summary>
    /// The Winsock namespace provider catalog, one row per provider.
    /// </summary>
    public class NamespaceProvidersTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fstring)]
            Description_LTH,

            [FieldEnum(FieldType.fstring)]
            ProviderID_LTH,

            [FieldEnum(FieldType.fint32)]
            NamespaceID,

            [FieldEnum(FieldType.fstring)]
            NamespaceID_LTHD,

            [FieldEnum(FieldType.fbool)]
            Active_LTH,

            [FieldEnum(FieldType.fint32)]
            Version_LTH
        };

        /// <summary>
        /// Winsock NS_ values.
        /// </summary>
        public enum NameSpaceType
        {
            All				= 0,
            Sap				= 1,
            Nds				= 2,
            PeerBrowse		= 3,
            Slp				= 5,
            Dhcp			= 6,
            TcpIpLocal		= 10,
            TcpIpHosts		= 11,
            Dns				= 12,
            NetBT			= 13,
            Wins			= 14,
            Nla				= 15,
            Bth				= 16,
            Nbp				= 20,
            Ms				= 30,
            Stda			= 31,
            Ntds			= 32,
            Email			= 37,
            PnrpName		= 38,
            PnrpCloud		= 39,
            X500			= 40,
            Nis				= 41,
            NisPlus			= 42,
            Wrq				= 50,
            NetDes			= 60
        };

        private const String _tableName = "NamespaceProvidersTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field Description_LTH { get { return (new Field(_tableName, Fields.Description_LTH)); } }
        public static Field ProviderID_LTH { get { return (new Field(_tableName, Fields.ProviderID_LTH)); } }
        public static Field NamespaceID { get { return (new Field(_tableName, Fields.NamespaceID)); } }
        public static Field NamespaceID_LTHD { get { return (new Field(_tableName, Fields.NamespaceID_LTHD)); } }
        public static Field Active_LTH { get { return (new Field(_tableName, Fields.Active_LTH)); } }
        public static Field Version_LTH { get { return (new Field(_tableName, Fields.Version_LTH)); } }
    }
}
