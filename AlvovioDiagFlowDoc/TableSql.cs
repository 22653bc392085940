/*
 * Fills a flow-document table with the result of the SQL in SqlStr the first time it loads. It
 * declares one 150-wide column and one row group, runs the query on a language-aware connection
 * and passes the rows to SetLangText. It then adds an optional bold header row of column names and
 * one row per data row, with a cell per value. Any failure ends filling silently, keeping the rows
 * already added.
 */
using System.Data;   // DataTable
using System.Windows;
using System.Windows.Documents;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    public class TableSql : System.Windows.Documents.Table
    {
        #region Properties
        public string SqlStr { get; set; }
        public bool DisplayHeaders { get; set; }
        #endregion
        #region Constructors
        public TableSql()
        {
            DisplayHeaders = false;
            Loaded += TableSql_Loaded;
        }
        #endregion
        #region Table Overrides
        /// <summary>
        /// The handler removes itself on first load, so the column, row group and rows are
        /// added once.
        /// </summary>
        void TableSql_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= TableSql_Loaded;
            var col = new TableColumn();
            // A bare number means device-independent pixels; only this one column is declared,
            // however many values a row has.
            col.Width = new GridLength(150);
            Columns.Add(col);

            RowGroups.Add(new TableRowGroup());

            using (var dbLang = App.Current.Sdb.OpenDbLang(new ObjectName(this)))
            {
                try
                {
                    var dTable = Sql.ExecuteRows(dbLang, SqlStr, DbException.Throw.Yes);
                    dbLang.SetLangText(dTable, DbLang.TableIsoType.Joint);
                    // Headers are added only after the query returns, so a query that throws
                    // leaves the table without a header row.
                    AddHeaders(dTable);
                    // Iterate through the rows
                    foreach (DataRow dRow in dTable.Rows)
                    {
                        // Create a TableRow for collection
                        var tableRow = new System.Windows.Documents.TableRow();

                        // Iterate through the columns and add to the TableRow
                        foreach (var o in dRow.ItemArray)
                        {
                            // A database null arrives as DBNull, whose ToString gives an empty
                            // string, so null fields show as empty cells.
                            tableRow.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(o.ToString()))));
                        }

                        // Add the single-line row
                        RowGroups[0].Rows.Add(tableRow);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
        private void AddHeaders(DataTable dt)
        {
            // Off by default, as set in the constructor.
            if (DisplayHeaders)
            {
                var tableRow = new System.Windows.Documents.TableRow();
                tableRow.FontWeight = FontWeights.Bold;

                foreach (DataColumn col in dt.Columns)
                {
                    tableRow.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(col.ColumnName))));
                }
                RowGroups[0].Rows.Add(tableRow);
            }
        }
        #endregion
    }
}
