using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One minifilter or one of its instances, as ScMiniFilterInformation stores it.
    /// </summary>
    public class MiniFilter : TableRow<MiniFilter, MiniFilterTbl>
    {
        [FieldProperty(typeof(MiniFilterTbl), MiniFilterTbl.Fields.FilterTypeI, MiniFilterTbl.Fields.FilterType_LTHD)]
        public MiniFilterTbl.FilterType FilterType { get; set; }

        [FieldProperty(typeof(MiniFilterTbl), MiniFilterTbl.Fields.Name_LTH)]
        public string Name { get; set; }

        [FieldProperty(typeof(MiniFilterTbl), MiniFilterTbl.Fields.NumInstances_LTH)]
        public int NumInstances { get; set; }

        [FieldProperty(typeof(MiniFilterTbl), MiniFilterTbl.Fields.Altitude_LTH)]
        public int Altitude { get; set; }

        [FieldProperty(typeof(MiniFilterTbl), MiniFilterTbl.Fields.Frame_LTH)]
        public int Frame { get; set; }

        [FieldProperty(typeof(MiniFilterTbl), MiniFilterTbl.Fields.VolumeName_LTH)]
        public string VolumeName { get; set; }

        [FieldProperty(typeof(MiniFilterTbl), MiniFilterTbl.Fields.DriveLetter_LTH)]
        public string DriveLetter { get; set; }

        [FieldProperty(typeof(MiniFilterTbl), MiniFilterTbl.Fields.InstanceName_LTH)]
        public string InstanceName { get; set; }

        [FieldProperty(typeof(MiniFilterTbl), MiniFilterTbl.Fields.VlStatus_LTH)]
        public string VlStatus { get; set; }
    }
}
