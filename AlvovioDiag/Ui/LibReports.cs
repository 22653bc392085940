/*
 * Tells whether the report table has any rows in one group. With isBestPractice true it counts
 * rows whose CategoryI equals 7; otherwise it counts rows whose CategoryI is anything else. Any
 * exception while querying makes the method return false.
 */
using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui
{
    public class LibReports
    {
        public static bool AddReportsToUi(bool isBestPractice)
        {
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                try
                {
                    Sql<SdRptTbl> sqlRpt = new Sql<SdRptTbl>(db);
                    SqlWhere.Operator opr = isBestPractice ? SqlWhere.Operator.Equal : SqlWhere.Operator.NotEqual;
                    sqlRpt.Where.And<int>(SdRptTbl.CategoryI, opr, 7);

                    if (sqlRpt.RowCount() > 0)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }

            return false;
        }

    }
}
