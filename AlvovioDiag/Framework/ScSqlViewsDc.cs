/*
 * Collector that turns each configured ScSqlView entry into a Sql query and a grid view, then
 * writes each view with the collector's Db.
 */
using System.Collections.Generic;
using System.Linq;
using Alvovio.Diag.Tables;
using System.Windows.Markup;
using Alvovio.Diag.Framework;
namespace Alvovio.Diag.Framework
{
    [ContentProperty("ScSqlViews")]
    public class ScSqlViewsDc : Collector
    {
        public List<ScSqlView> ScSqlViews { get; private set; }

        public ScSqlViewsDc()
        {
            ScSqlViews = new List<ScSqlView>();
        }

        public override SdCmdTbl.Status Run()
        {
            foreach (ScSqlView sv in ScSqlViews)
            {
                Sql sql = new Sql(Db, sv.SqlTable);
                sql.AddFields(SdString.ToArray(sv.SqlSelectFields));
                // Order by is added only when set, but Join and Where are applied to every entry.
                if (sv.SqlOrderBy != null)
                    sql.OrderByList.Add(sv.SqlOrderBy);
                sql.Join(sv.SqlJoin);
                sql.Where = new SqlWhere(sv.SqlWhere);

                // No display name is passed, so each view keeps the default grid display.
                ScGridView view = new ScGridView(sql,
                    new ObjectName(sv.ViewSource),
                    sv.Path);
                view.Write(Db);
            }
            // Returns Success once the loop ends, so an empty list writes nothing and still
            // succeeds.
            return SdCmdTbl.Status.Success;
        }
    }
}
