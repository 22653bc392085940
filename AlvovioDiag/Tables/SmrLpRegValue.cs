/*
 * Maps rows of SmrLpRegValueTbl through a single property, RegValueId, which is tied to the
 * RegValueIdFK column; the class declares no RowId property.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class SmrLpRegValue : TableRow<SmrLpRegValue, SmrLpRegValueTbl>
    {
        [FieldProperty(typeof(SmrLpRegValueTbl), SmrLpRegValueTbl.Fields.RegValueIdFK)]
        public long RegValueId { get; set; }

        public SmrLpRegValue()
        {
        }

        public SmrLpRegValue(long regValueId)
        {
            RegValueId = regValueId;
        }
    }
}
