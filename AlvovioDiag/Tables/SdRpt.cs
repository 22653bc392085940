using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A written report: its title, product, category and status. RptInfoRowId is the
    /// SdVarClass row holding the serialized RptInfo; the tests are the SdRow rows of the same
    /// Source.
    /// </summary>
    public class SdRpt : TableRow<SdRpt, SdRptTbl>
    {
        [FieldProperty(typeof(SdRptTbl), SdRptTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SdRptTbl), SdRptTbl.Fields.Source)]
        public ObjectName Source { get; set; }

        [FieldProperty(typeof(SdRptTbl), SdRptTbl.Fields.Title)]
        public string Title { get; set; }

        [FieldProperty(typeof(SdRptTbl), SdRptTbl.Fields.ShortName)]
        public string ShortName { get; set; }

        [FieldProperty(typeof(SdRptTbl), SdRptTbl.Fields.ForProductFK)]
        public string ForProduct { get; set; }

        [FieldProperty(typeof(SdRptTbl), SdRptTbl.Fields.CategoryI, SdRptTbl.Fields.Category_LT)]
        public SdProdScanTbl.CategoryType Category { get; set; }

        [FieldProperty(typeof(SdRptTbl), SdRptTbl.Fields.StatusI, SdRptTbl.Fields.Status_LT)]
        public SdRptTbl.StatusType Status { get; set; }

        [FieldProperty(typeof(SdRptTbl), SdRptTbl.Fields.RptInfoRowIdFK)]
        public long RptInfoRowId { get; set; }
    }
}
