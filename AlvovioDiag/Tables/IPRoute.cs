using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    public class IPRoute : TableRow<IPRoute, IPRouteTbl>
    {
        [FieldPropertyAttribute(typeof(IPRouteTbl), IPRouteTbl.Fields.Protocol_LTH)]
        public string Protocol { get; set; }
        [FieldPropertyAttribute(typeof(IPRouteTbl), IPRouteTbl.Fields.Destination_LTH)]
        public string Destination { get; set; }
        [FieldPropertyAttribute(typeof(IPRouteTbl), IPRouteTbl.Fields.Netmask_LTH)]
        public string Netmask { get; set; }
        [FieldPropertyAttribute(typeof(IPRouteTbl), IPRouteTbl.Fields.NextHop_LTH)]
        public string NextHop { get; set; }
        [FieldPropertyAttribute(typeof(IPRouteTbl), IPRouteTbl.Fields.InterfaceIndex_LTH)]
        public int InterfaceIndex { get; set; }
        [FieldPropertyAttribute(typeof(IPRouteTbl), IPRouteTbl.Fields.RoutingProtocol_LTH)]
        public string RoutingProtocol { get; set; }
    }
}
