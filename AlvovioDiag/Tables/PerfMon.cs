using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One performance counter value, as ScPerfMon stores it.
    /// </summary>
    public class PerfMon : TableRow<PerfMon, PerfMonTbl>
    {
        [FieldProperty(typeof(PerfMonTbl), PerfMonTbl.Fields.Object_LTH)]
        public string Object { get; set; }

        [FieldProperty(typeof(PerfMonTbl), PerfMonTbl.Fields.Instance_LTH)]
        public string Instance { get; set; }

        [FieldProperty(typeof(PerfMonTbl), PerfMonTbl.Fields.Counter_LTH)]
        public string Counter { get; set; }

        [FieldProperty(typeof(PerfMonTbl), PerfMonTbl.Fields.Value_LTH)]
        public string Value { get; set; }

        [FieldProperty(typeof(PerfMonTbl), PerfMonTbl.Fields.TimeSpan_LTH)]
        public string TimeSpan { get; set; }

        [FieldProperty(typeof(PerfMonTbl), PerfMonTbl.Fields.ExplainText_LTH)]
        public string ExplainText { get; set; }

        [FieldProperty(typeof(PerfMonTbl), PerfMonTbl.Fields.Parent_LTH)]
        public string Parent { get; set; }
    }
}
