/*
 * Provides two table blocks that fill themselves when they are loaded rather than when they are
 * built. Fd3Table removes its Loaded handler and then calls the derived class's TableLoaded, so a
 * derived table builds its content once. TableDataTable takes a DataTable that a derived class
 * sets, passes it to the language database, and turns each DataRow into a row of text cells, with
 * an optional bold header row of column names placed first.
 */
using System;
using System.Windows;
using System.Windows.Documents;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Table class waits until the Table has beem loaded before creating the FlowDoc Document.
    /// </summary>
    public abstract class Fd3Table : System.Windows.Documents.Table
    {
        protected abstract void TableLoaded();

        public Fd3Table()
        {
            Loaded += new RoutedEventHandler(Fd3Table_Loaded);
        }

        void Fd3Table_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler before calling TableLoaded means a later Loaded raise does not
            // build the table a second time.
            Loaded -= new RoutedEventHandler(Fd3Table_Loaded);
            TableLoaded();
        }
    }

    public class TableDataTable : System.Windows.Documents.Table
    {
        public bool DisplayHeaders { get; set; }

        protected System.Data.DataTable DataTable { get; set; }

        public TableDataTable()
        {
            DisplayHeaders = false;
            Loaded += new RoutedEventHandler(TableDataTable_Loaded);
        }

        /// <summary>
        /// Builds the table at load time. The columns and row group are added on the first Loaded
        /// only, so reloads keep them as they are.
        /// </summary>
        void TableDataTable_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= new RoutedEventHandler(TableDataTable_Loaded);
            var tableColumn = new TableColumn();
            tableColumn.Width = new GridLength(150);
            Columns.Add(tableColumn);
            // Both AddHeaders and the row loop write into RowGroups[0], so this single group must
            // exist before either of them runs.
            RowGroups.Add(new TableRowGroup());

            using (DbLang lang = App.Current.Sdb.OpenDbLang())
            {
                // Any exception in this block is caught and dropped, so the table keeps the
                // column, the group and any rows added before the failure.
                try
                {
                    // The DataTable goes through SetLangText before the headers and cells are
                    // read, so both are taken from it after that call.
                    lang.SetLangText(DataTable);
                    AddHeaders();
                    foreach (System.Data.DataRow dataRow in DataTable.Rows)
                    {
                        var tableRow = new System.Windows.Documents.TableRow();
                        // Each value becomes one cell through ToString, so a DBNull value yields
                        // an empty cell. A row with three items gives three cells.
                        foreach (object obj in dataRow.ItemArray)
                        {
                            tableRow.Cells.Add(
                                new TableCell(
                                    new System.Windows.Documents.Paragraph(
                                        new System.Windows.Documents.Run(obj.ToString()))));
                        }
                        RowGroups[0].Rows.Add(tableRow);
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        void AddHeaders()
        {
            // With DisplayHeaders false, which the constructor sets, no header row is added.
            // Otherwise the header row lands before the data rows because it is added first.
            if (DisplayHeaders)
            {
                var row = new System.Windows.Documents.TableRow();
                row.FontWeight = FontWeights.Bold;
                foreach (System.Data.DataColumn dataCol in DataTable.Columns)
                {
                    row.Cells.Add(
                        new TableCell(
                            new System.Windows.Documents.Paragraph(
                                new System.Windows.Documents.Run(dataCol.ColumnName))));
                }
                RowGroups[0].Rows.Add(row);
            }
        }
    }
}
