using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One network service: its name, port and protocol.
    /// </summary>
    public class NetworkServicesInfo : TableRow<NetworkServicesInfo, NetworkServicesTbl>
    {
        [FieldProperty(typeof(NetworkServicesTbl), NetworkServicesTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(NetworkServicesTbl), NetworkServicesTbl.Fields.NWServiceName_LTH)]
        public string NWServiceName { get; set; }

        [FieldProperty(typeof(NetworkServicesTbl), NetworkServicesTbl.Fields.PortNumber_LTH)]
        public int PortNumber { get; set; }

        [FieldProperty(typeof(NetworkServicesTbl), NetworkServicesTbl.Fields.NWServiceProtocol_LTH)]
        public string NWServiceProtocol { get; set; }
    }
}
