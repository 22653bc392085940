using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Management servers the endpoint client talks to (from its Sylink server list), or that a
    /// console tests itself on, with the result of resolving their names.
    /// </summary>
    public class EPClientManagerTbl : Table
    {
        private const String _tableName = "EPClientManagerTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        /// <summary>
        /// Whether Address is a name to resolve or an IP address. Hostname and DNSName are the
        /// same.
        /// </summary>
        public enum AddressType
        {
            DNSName = 0,
            Hostname = DNSName,
            IPAddress
        }

        /// <summary>
        /// Protocols the server is reached on, from its HTTP and HTTPS ports.
        /// </summary>
        public enum Protocol
        {
            HTTP = 0,
            HTTPS,
            HTTPSOnly = HTTPS,
            Both,
            HTTP_HTTPS = Both,
            HTTPAndHTTPS = Both
        }

        /// <summary>
        /// Client: a server of the client's server list. Manager: an address of the console
        /// itself.
        /// </summary>
        public enum TestTypeType
        {
            Client = 0,
            Manager
        }

        /// <summary>
        /// Which servers a secars test takes: Stored, those of the client's server list that
        /// resolved; Manager, the console's own addresses.
        /// </summary>
        public enum Derivation
        {
            Stored = 0,
            Manager
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.RowId)]
                 RowId = 0,
            [FieldEnum(FieldType.STR)]
                 ServerListName_LTH,
            [FieldEnum(FieldType.STR)]
                 PriorityBlockName_LTH,
            [FieldEnum(FieldType.STR, FieldIndex.LOOKUP)]
                 Address_LTH,
            [FieldEnum(FieldType.INT)]
                 HttpPort_LTH,
            [FieldEnum(FieldType.INT)]
                 HttpsPort_LTH,
            [FieldEnum(FieldType.INT)]
                 HttpsVerifyCA_LTH,
            [FieldEnum(FieldType.INT)]
                 VerifySignatures_LTH,
            [FieldEnum(FieldType.INT)]
                 AddressTypeI,
            [FieldEnum(FieldType.STR)]
                 AddressType_LTHD,
            [FieldEnum(FieldType.INT)]
                 ProtocolI,
            [FieldEnum(FieldType.STR)]
                 Protocol_LTHD,
            [FieldEnum(FieldType.INT)]
                 TestTypeI,
            [FieldEnum(FieldType.STR)]
                 TestType_LTHD,
            [FieldEnum(FieldType.STR)]
                 DNSIPAddress_LTH,
            [FieldEnum(FieldType.STR)]
                 DNSErrorMessage_LTH,
            [FieldEnum(FieldType.INT)]
                 DNSErrorValue_LTH
        };

        public static Field RowId { get { return new Field(_tableName, Fields.RowId); } }
        public static Field ServerListName_LTH { get { return new Field(_tableName, Fields.ServerListName_LTH); } }
        public static Field PriorityBlockName_LTH { get { return new Field(_tableName, Fields.PriorityBlockName_LTH); } }
        public static Field Address_LTH { get { return new Field(_tableName, Fields.Address_LTH); } }
        public static Field HttpPort_LTH { get { return new Field(_tableName, Fields.HttpPort_LTH); } }
        public static Field HttpsPort_LTH { get { return new Field(_tableName, Fields.HttpsPort_LTH); } }
        public static Field HttpsVerifyCA_LTH { get { return new Field(_tableName, Fields.HttpsVerifyCA_LTH); } }
        public static Field VerifySignatures_LTH { get { return new Field(_tableName, Fields.VerifySignatures_LTH); } }
        public static Field AddressTypeI { get { return new Field(_tableName, Fields.AddressTypeI); } }
        public static Field AddressType_LTHD { get { return new Field(_tableName, Fields.AddressType_LTHD); } }
        public static Field ProtocolI { get { return new Field(_tableName, Fields.ProtocolI); } }
        public static Field Protocol_LTHD { get { return new Field(_tableName, Fields.Protocol_LTHD); } }
        public static Field TestTypeI { get { return new Field(_tableName, Fields.TestTypeI); } }
        public static Field TestType_LTHD { get { return new Field(_tableName, Fields.TestType_LTHD); } }
        public static Field DNSIPAddress_LTH { get { return new Field(_tableName, Fields.DNSIPAddress_LTH); } }
        public static Field DNSErrorMessage_LTH { get { return new Field(_tableName, Fields.DNSErrorMessage_LTH); } }
        public static Field DNSErrorValue_LTH { get { return new Field(_tableName, Fields.DNSErrorValue_LTH); } }

        public EPClientManagerTbl()
        {
        }
    }
}
