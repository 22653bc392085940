using System.Collections.Generic;
using System.Net;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A management server of the endpoint client, or an address of the console itself. Name
    /// resolution (DNSIPAddress) fills DNSIPAddress or the DNS error later.
    /// </summary>
    public class EPClientManager : TableRow<EPClientManager, EPClientManagerTbl>
    {
        [FieldProperty(typeof(EPClientManagerTbl), EPClientManagerTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(EPClientManagerTbl), EPClientManagerTbl.Fields.ServerListName_LTH)]
        public string ServerListName { get; set; }

        [FieldProperty(typeof(EPClientManagerTbl), EPClientManagerTbl.Fields.PriorityBlockName_LTH)]
        public string PriorityBlockName { get; set; }

        [FieldProperty(typeof(EPClientManagerTbl), EPClientManagerTbl.Fields.Address_LTH)]
        public string Address { get; set; }

        [FieldProperty(typeof(EPClientManagerTbl), EPClientManagerTbl.Fields.HttpPort_LTH)]
        public int HttpPort { get; set; }

        [FieldProperty(typeof(EPClientManagerTbl), EPClientManagerTbl.Fields.HttpsPort_LTH)]
        public int HttpsPort { get; set; }

        [FieldProperty(typeof(EPClientManagerTbl), EPClientManagerTbl.Fields.HttpsVerifyCA_LTH)]
        public int HttpsVerifyCA { get; set; }

        [FieldProperty(typeof(EPClientManagerTbl), EPClientManagerTbl.Fields.VerifySignatures_LTH)]
        public int VerifySignatures { get; set; }

        [FieldProperty(typeof(EPClientManagerTbl), EPClientManagerTbl.Fields.AddressTypeI, EPClientManagerTbl.Fields.AddressType_LTHD)]
        public EPClientManagerTbl.AddressType AddressType { get; set; }

        [FieldProperty(typeof(EPClientManagerTbl), EPClientManagerTbl.Fields.ProtocolI, EPClientManagerTbl.Fields.Protocol_LTHD)]
        public EPClientManagerTbl.Protocol Protocol { get; set; }

        [FieldProperty(typeof(EPClientManagerTbl), EPClientManagerTbl.Fields.TestTypeI, EPClientManagerTbl.Fields.TestType_LTHD)]
        public EPClientManagerTbl.TestTypeType TestType { get; set; }

        [FieldProperty(typeof(EPClientManagerTbl), EPClientManagerTbl.Fields.DNSIPAddress_LTH)]
        public string DNSIPAddress { get; set; }

        [FieldProperty(typeof(EPClientManagerTbl), EPClientManagerTbl.Fields.DNSErrorMessage_LTH)]
        public string DNSErrorMessage { get; set; }

        /// <summary>
        /// Winsock error of the name lookup; 0 when there was none.
        /// </summary>
        [FieldProperty(typeof(EPClientManagerTbl), EPClientManagerTbl.Fields.DNSErrorValue_LTH)]
        public int DNSErrorValue { get; set; }

        /// <summary>
        /// The address to connect to: the IP address the name resolved to, else Address itself.
        /// </summary>
        public string ResolvedIP
        {
            get
            {
                if (!string.IsNullOrEmpty(DNSIPAddress))
                    return DNSIPAddress;
                return Address ?? string.Empty;
            }
        }

        public EPClientManager()
        {
        }

        /// <summary>
        /// A server of the client's server list. Its protocol follows from the ports: a port of
        /// 0 is not used.
        /// </summary>
        public EPClientManager(string serverListName, string priorityBlockName, string address, int httpPort, int httpsPort,
            int httpsVerifyCA, int verifySignatures)
        {
            ServerListName = serverListName;
            PriorityBlockName = priorityBlockName;
            Address = address;
            HttpPort = httpPort;
            HttpsPort = httpsPort;
            HttpsVerifyCA = httpsVerifyCA;
            VerifySignatures = verifySignatures;
            AddressType = GetAddressType(address);
            TestType = EPClientManagerTbl.TestTypeType.Client;

            if (httpPort > 0 && httpsPort > 0)
                Protocol = EPClientManagerTbl.Protocol.Both;
            else if (httpsPort > 0)
                Protocol = EPClientManagerTbl.Protocol.HTTPS;
            else
                Protocol = EPClientManagerTbl.Protocol.HTTP;
        }

        /// <summary>
        /// An address tested on its HTTP port.
        /// </summary>
        public EPClientManager(string address, int httpPort, EPClientManagerTbl.TestTypeType testType)
        {
            ServerListName = string.Empty;
            PriorityBlockName = string.Empty;
            Address = address;
            HttpPort = httpPort;
            AddressType = GetAddressType(address);
            Protocol = EPClientManagerTbl.Protocol.HTTP;
            TestType = testType;
        }

        private static EPClientManagerTbl.AddressType GetAddressType(string address)
        {
            IPAddress ip;
            return IPAddress.TryParse(address ?? string.Empty, out ip)
                ? EPClientManagerTbl.AddressType.IPAddress
                : EPClientManagerTbl.AddressType.DNSName;
        }

        public static List<EPClientManager> LookupAll(Db db)
        {
            return new List<EPClientManager>(LookupList(db));
        }

        public static List<EPClientManager> LookupByAddressType(Db db, EPClientManagerTbl.AddressType addressType)
        {
            SqlWhere where = new SqlWhere();
            where.And(EPClientManagerTbl.AddressTypeI, SqlWhere.Operator.Equal, (int)addressType);
            return new List<EPClientManager>(LookupList(db, where));
        }

        /// <summary>
        /// The servers whose name lookup gave no error.
        /// </summary>
        public static List<EPClientManager> LookupNoDNSErrorValue(Db db)
        {
            return LookupAll(db).FindAll(manager => manager.DNSErrorValue == 0);
        }

        /// <summary>
        /// Stored: the client's servers whose name lookup gave no error. Manager: the console's
        /// own addresses.
        /// </summary>
        public static List<EPClientManager> LookupForSecarsTest(Db db, EPClientManagerTbl.Derivation derivation)
        {
            EPClientManagerTbl.TestTypeType testType = (derivation == EPClientManagerTbl.Derivation.Manager)
                ? EPClientManagerTbl.TestTypeType.Manager
                : EPClientManagerTbl.TestTypeType.Client;
            SqlWhere where = new SqlWhere();
            where.And(EPClientManagerTbl.TestTypeI, SqlWhere.Operator.Equal, (int)testType);
            List<EPClientManager> managers = new List<EPClientManager>(LookupList(db, where));
            if (derivation == EPClientManagerTbl.Derivation.Stored)
                managers.RemoveAll(manager => manager.DNSErrorValue != 0);
            return managers;
        }
    }
}
