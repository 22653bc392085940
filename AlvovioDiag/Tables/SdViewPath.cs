using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Places view ViewRowId at Path in profile ProfileRowId.
    /// </summary>
    public class SdViewPath : TableRow<SdViewPath, SdViewPathTbl>
    {
        [FieldProperty(typeof(SdViewPathTbl), SdViewPathTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SdViewPathTbl), SdViewPathTbl.Fields.Path)]
        public string Path { get; set; }

        [FieldProperty(typeof(SdViewPathTbl), SdViewPathTbl.Fields.ViewRowIdFK)]
        public long ViewRowId { get; set; }

        [FieldProperty(typeof(SdViewPathTbl), SdViewPathTbl.Fields.ProfileRowIdFK)]
        public long ProfileRowId { get; set; }

        public SdViewPath()
        {
        }

        public SdViewPath(string path, long viewRowId, long profileRowId)
        {
            Path = path;
            ViewRowId = viewRowId;
            ProfileRowId = profileRowId;
        }
    }
}
