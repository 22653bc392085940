using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// The ping result for one host, as ScPingStat stores it.
    /// </summary>
    public class PingStat : TableRow<PingStat, PingStatTbl>
    {
        [FieldProperty(typeof(PingStatTbl), PingStatTbl.Fields.Name_LTH)]
        public string Name { get; set; }

        [FieldProperty(typeof(PingStatTbl), PingStatTbl.Fields.Address_LTH)]
        public string Address { get; set; }

        [FieldProperty(typeof(PingStatTbl), PingStatTbl.Fields.TripTime_LTH)]
        public string TripTime { get; set; }

        [FieldProperty(typeof(PingStatTbl), PingStatTbl.Fields.Status_LTH)]
        public string Status { get; set; }
    }
}
