using System;
using System.Net.NetworkInformation;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One network adapter, as ScNics stores it in NicTbl.
    /// </summary>
    public class Nic : TableRow<Nic, NicTbl>
    {
        [FieldProperty(typeof(NicTbl), NicTbl.Fields.Id_LTH)]
        public string Id { get; set; }

        [FieldProperty(typeof(NicTbl), NicTbl.Fields.Name_LTH)]
        public string Name { get; set; }

        [FieldProperty(typeof(NicTbl), NicTbl.Fields.Description_LTH)]
        public string Description { get; set; }

        [FieldProperty(typeof(NicTbl), NicTbl.Fields.TypeOfNic_LTH)]
        public string TypeOfNic { get; set; }

        /// <summary>
        /// The physical address as hex digit pairs joined by dashes.
        /// </summary>
        [FieldProperty(typeof(NicTbl), NicTbl.Fields.Mac_LTH)]
        public string Mac { get; set; }

        [FieldProperty(typeof(NicTbl), NicTbl.Fields.StatusI, NicTbl.Fields.Status_LTHD)]
        public OperationalStatus Status { get; set; }

        /// <summary>
        /// Bits per second.
        /// </summary>
        [FieldProperty(typeof(NicTbl), NicTbl.Fields.Speed_LTH)]
        public long Speed { get; set; }

        [FieldProperty(typeof(NicTbl), NicTbl.Fields.DnsSuffix_LTH)]
        public string DnsSuffix { get; set; }
    }

    /// <summary>
    /// One address of a network adapter or of one of its servers, stored in NicIpTbl.
    /// </summary>
    public class NicIp : TableRow<NicIp, NicIpTbl>
    {
        [FieldProperty(typeof(NicIpTbl), NicIpTbl.Fields.IdFK_LTH)]
        public string IdFK { get; set; }

        [FieldProperty(typeof(NicIpTbl), NicIpTbl.Fields.TypeI, NicIpTbl.Fields.Type_LTHD)]
        public NicIpTbl.Type AddressType { get; set; }

        [FieldProperty(typeof(NicIpTbl), NicIpTbl.Fields.Address_LTH)]
        public string Address { get; set; }
    }

    /// <summary>
    /// Details of one unicast address of a network adapter, stored in NicIpAddressTbl.
    /// </summary>
    public class NicIpAddress : TableRow<NicIpAddress, NicIpAddressTbl>
    {
        [FieldProperty(typeof(NicIpAddressTbl), NicIpAddressTbl.Fields.NicIpIdFK_LTH)]
        public string NicIpIdFK { get; set; }

        [FieldProperty(typeof(NicIpAddressTbl), NicIpAddressTbl.Fields.IPv4Mask_LTH)]
        public string IPv4Mask { get; set; }

        [FieldProperty(typeof(NicIpAddressTbl), NicIpAddressTbl.Fields.PrefixOriginI, NicIpAddressTbl.Fields.PrefixOrigin_LTHD)]
        public PrefixOrigin PrefixOrigin { get; set; }

        [FieldProperty(typeof(NicIpAddressTbl), NicIpAddressTbl.Fields.DhcpLeaseDate_LTH)]
        public DateTime DhcpLeaseDate { get; set; }
    }
}
