using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Os
{
    /// <summary>
    /// The Winsock protocol catalog, one row per protocol provider entry. The I columns hold the
    /// numbers Winsock reports; the _LTHD columns hold their names from the enums below.
    /// </summary>
    public class ProtocolProvidersTbl : Table
    {
        public enum Fields
        {
            [FieldEnum(FieldType.fint32)]
            EntryID_LTH,

            [FieldEnum(FieldType.fstring)]
            Description_LTH,

            [FieldEnum(FieldType.fstring)]
            ProviderID_LTH,

            [FieldEnum(FieldType.fint32)]
            Version_LTH,

            [FieldEnum(FieldType.fint32)]
            AddressFamilyI,

            [FieldEnum(FieldType.fstring)]
            AddressFamily_LTHD,

            [FieldEnum(FieldType.fint32)]
            MaxLength_LTH,

            [FieldEnum(FieldType.fint32)]
            MinLength_LTH,

            [FieldEnum(FieldType.fint32)]
            SocketTypeI,

            [FieldEnum(FieldType.fstring)]
            SocketType_LTHD,

            [FieldEnum(FieldType.fint32)]
            ProtocolI,

            [FieldEnum(FieldType.fstring)]
            Protocol_LTHD,

            [FieldEnum(FieldType.fint32)]
            ChainLength_LTH,

            [FieldEnum(FieldType.fstring)]
            EntryType_LTH
        };

        /// <summary>
        /// Winsock AF_ values. A number without a member keeps its digits as its name.
        /// </summary>
        public enum AddressFamilyType
        {
            Unspecified		= 0,
            Unix			= 1,
            InterNetwork	= 2,
            ImpLink			= 3,
            Pup				= 4,
            Chaos			= 5,
            Ipx				= 6,
            Iso				= 7,
            Ecma			= 8,
            DataKit			= 9,
            Ccitt			= 10,
            Sna				= 11,
            DecNet			= 12,
            DataLink		= 13,
            Lat				= 14,
            HyperChannel	= 15,
            AppleTalk		= 16,
            NetBios			= 17,
            VoiceView		= 18,
            FireFox			= 19,
            Banyan			= 21,
            Atm				= 22,
            InterNetworkV6	= 23,
            Cluster			= 24,
            Ieee12844		= 25,
            Irda			= 26,
            NetworkDesigners = 28,
            Bluetooth		= 32
        };

        /// <summary>
        /// Winsock SOCK_ values.
        /// </summary>
        public enum SocketType
        {
            Unknown			= 0,
            Stream			= 1,
            Dgram			= 2,
            Raw				= 3,
            Rdm				= 4,
            SeqPacket		= 5
        };

        /// <summary>
        /// IPPROTO_ and the other protocol numbers a catalog entry can carry.
        /// </summary>
        public enum ProtocolType
        {
            IP				= 0,
            Icmp			= 1,
            Igmp			= 2,
            Ggp				= 3,
            Tcp				= 6,
            Pup				= 12,
            Udp				= 17,
            Idp				= 22,
            IPv6			= 41,
            IcmpV6			= 58,
            ND				= 77,
            Rm				= 113,
            Raw				= 255,
            Ipx				= 1000,
            Spx				= 1256,
            SpxII			= 1257
        };

        private const String _tableName = "ProtocolProvidersTbl";

        public static new String ToString()
        {
            return (_tableName);
        }

        public Fields Columns { get; private set; }

        public static Field EntryID_LTH { get { return (new Field(_tableName, Fields.EntryID_LTH)); } }
        public static Field Description_LTH { get { return (new Field(_tableName, Fields.Description_LTH)); } }
        public static Field ProviderID_LTH { get { return (new Field(_tableName, Fields.ProviderID_LTH)); } }
        public static Field Version_LTH { get { return (new Field(_tableName, Fields.Version_LTH)); } }
        public static Field AddressFamilyI { get { return (new Field(_tableName, Fields.AddressFamilyI)); } }
        public static Field AddressFamily_LTHD { get { return (new Field(_tableName, Fields.AddressFamily_LTHD)); } }
        public static Field MaxLength_LTH { get { return (new Field(_tableName, Fields.MaxLength_LTH)); } }
        public static Field MinLength_LTH { get { return (new Field(_tableName, Fields.MinLength_LTH)); } }
        public static Field SocketTypeI { get { return (new Field(_tableName, Fields.SocketTypeI)); } }
        public static Field SocketType_LTHD { get { return (new Field(_tableName, Fields.SocketType_LTHD)); } }
        public static Field ProtocolI { get { return (new Field(_tableName, Fields.ProtocolI)); } }
        public static Field Protocol_LTHD { get { return (new Field(_tableName, Fields.Protocol_LTHD)); } }
        public static Field ChainLength_LTH { get { return (new Field(_tableName, Fields.ChainLength_LTH)); } }
        public static Field EntryType_LTH { get { return (new Field(_tableName, Fields.EntryType_LTH)); } }
    }
}
