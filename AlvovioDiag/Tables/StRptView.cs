using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// The reports of SdRptTbl under the names the home page's quick-scan widget counts them by:
    /// view StRpt, with the report's status name (Status_LT without its "_LT") in FRptStatusGuid.
    /// </summary>
    public class StRptView : DbView
    {
        public override string ViewSql
        {
            get
            {
                return "CREATE VIEW StRpt AS SELECT rowid AS RowId, substr(Status_LT, 1, length(Status_LT) - 3) AS FRptStatusGuid FROM SdRptTbl";
            }
        }
    }
}
