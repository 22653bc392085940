using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class SdViewProfile : TableRow<SdViewProfile, SdViewProfileTbl>
    {
        [FieldProperty(typeof(SdViewProfileTbl), SdViewProfileTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SdViewProfileTbl), SdViewProfileTbl.Fields.Name)]
        public string Name { get; set; }
    }
}
