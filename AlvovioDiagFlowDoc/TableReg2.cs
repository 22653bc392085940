/*
 * Renders the values of a StRegKey as a flow-document table, optionally with a per-value status
 * computed by a script. On first load the table adds one row group, a bold header row, then one
 * row per value from the key. Virtual hooks let a subclass insert cells before or after the fixed
 * Name, Type and Data cells in both the header and the value rows. TableRegValuesWithStatus uses
 * the before hooks to prepend Status and Message columns, filled from RegValueStatusScript.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    public class TableRegValues : System.Windows.Documents.Table
    {
        /// <summary>
        /// Set only by the second constructor; while null, AddValues adds no rows, so the table
        /// shows just the header.
        /// </summary>
        private StRegKey _RegKey;

        #region Properties
        public string Key { get; set; }
        public SystemView View { get; set; }
        public List<string> Values { get; set; }
        #endregion
        #region Constructors
        public TableRegValues()
        {
            Values = new List<string>();
            // Each constructor wires a different Loaded handler, and each handler removes itself,
            // so the table is built once.
            Loaded += TableRegValues_LoadedNoRegKey;
        }
        public TableRegValues(StRegKey regKey, List<string> values)
        {
            _RegKey = regKey;
            Values = values;
            Loaded += TableRegValues_LoadedRegKey;
        }
        #endregion
        #region Events
        void TableRegValues_LoadedNoRegKey(object sender, RoutedEventArgs e)
        {
            Loaded -= TableRegValues_LoadedNoRegKey;
            using (var db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                AddTable();
            }
        }
        void TableRegValues_LoadedRegKey(object sender, RoutedEventArgs e)
        {
            Loaded -= TableRegValues_LoadedRegKey;
            AddTable();
        }
        #endregion
        #region Table
        void AddTable()
        {
            // All header and value rows go into this single group, read back as RowGroups[0].
            RowGroups.Add(new TableRowGroup());

            AddHeaders();
            AddValues();
        }
        void AddHeaders()
        {
            var row = new System.Windows.Documents.TableRow();
            row.FontWeight = FontWeights.Bold;

            // Hook order matters: columns and cells added here come first, so a subclass must add
            // matching cells in AddBeforeValue to keep each value row aligned with the header.
            AddBeforeHeaders(row);

            Columns.Add(CreateColumn(new GridLength(100.0, GridUnitType.Pixel)));
            row.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run("Name"))));
            Columns.Add(CreateColumn(new GridLength(60.0, GridUnitType.Pixel)));
            row.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run("Type"))));
            // With Auto the Data column sizes to its content; the 100 does not fix its width.
            Columns.Add(CreateColumn(new GridLength(100.0, GridUnitType.Auto)));
            row.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run("Data"))));

            AddAfterHeaders(row);

            RowGroups[0].Rows.Add(row);
        }
        protected virtual void AddBeforeHeaders(System.Windows.Documents.TableRow row)
        {
        }
        protected virtual void AddAfterHeaders(System.Windows.Documents.TableRow row)
        {
        }
        /// <summary>
        /// Shared with subclasses so hook-added columns are built the same way as the fixed ones.
        /// </summary>
        protected TableColumn CreateColumn(GridLength gridLength)
        {
            var column = new TableColumn();
            column.Width = gridLength;
            return column;
        }
        void AddValues()
        {
            if (_RegKey != null)
            {
                // Each value yields a row of its Name, TypeName and Value text, placed between the
                // two value hooks.
                foreach (var regValue in _RegKey.GetValues())
                {
                    var row = new System.Windows.Documents.TableRow();

                    AddBeforeValue(row, regValue);

                    row.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(regValue.Name))));
                    row.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(regValue.TypeName))));
                    row.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(regValue.Value))));

                    AddAfterValue(row, regValue);

                    RowGroups[0].Rows.Add(row);
                }
            }
        }
        protected virtual void AddBeforeValue(System.Windows.Documents.TableRow row, StRegValue value)
        {
        }
        protected virtual void AddAfterValue(System.Windows.Documents.TableRow row, StRegValue value)
        {
        }
        #endregion
    }
    /// <summary>
    /// Runs a compiled script on one value and returns a status plus a message.
    /// </summary>
    public class RegValueStatusScript : ScriptSharpEx
    {
        public SdRptTbl.StatusType Run(StRegValue value, out string message)
        {
            message = string.Empty;
            try
            {
                // The array is passed to the invoked method, so a message it writes back through
                // its second argument is read from parameters[1] afterwards.
                var parameters = new object[] { value, string.Empty };
                var status = (SdRptTbl.StatusType)Compile().Invoke(IScriptSharpRun, parameters);
                message = (string)parameters[1];
                return status;
            }
            catch (System.Exception)
            {
            }
            // Any failure, including a result that is not a StatusType, maps to Missing with an
            // empty message.
            return SdRptTbl.StatusType.Missing;
        }
    }
    public class TableRegValuesWithStatus : TableRegValues
    {
        #region Properties
        public ElementStatus ElementStatus { get; set; }
        public RegValueStatusScript Script { get; set; }
        #endregion
        #region Constructors
        public TableRegValuesWithStatus()
        {
            // The parameterless form has no key and no script, so only the header row appears.
            ElementStatus = new ElementStatus();
            ElementStatus.UseStatus = true;
        }
        public TableRegValuesWithStatus(StRegKey regKey, List<string> values, ElementStatus elementStatus, RegValueStatusScript script)
            : base(regKey, values)
        {
            ElementStatus = elementStatus;

            Script = script;
        }
        #endregion
        #region Table Overrides
        protected override void AddBeforeHeaders(System.Windows.Documents.TableRow row)
        {
            // Column widths, left to right: Status 50, Message 200, then the base Name 100, Type
            // 60 and the Auto-sized Data.
            Columns.Add(CreateColumn(new GridLength(50.0, GridUnitType.Pixel)));
            row.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run("Status"))));
            Columns.Add(CreateColumn(new GridLength(200.0, GridUnitType.Pixel)));
            row.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run("Message"))));
        }
        protected override void AddBeforeValue(System.Windows.Documents.TableRow row, StRegValue value)
        {
            // Without a script the status cells stay empty
            if (Script == null)
            {
                // Two empty cells stand in for Status and Message so the base cells still line up
                // under their headers.
                AddEmpty(row);
                return;
            }

            // We have a script
            try
            {
                string message;
                // One ElementStatus object serves every row; its Status is overwritten for each
                // value and applied to this row at once.
                ElementStatus.Status = Script.Run(value, out message);
                ElementStatus.SetColor(row);
                row.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(ElementStatus.Status.ToString()))));

                var paragraph = new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(message));
                paragraph.TextAlignment = TextAlignment.Left;
                row.Cells.Add(new TableCell(paragraph));
            }
            catch (System.Exception ex)
            {
                // Since Run catches its own errors, this handler sees failures from ElementStatus
                // or cell building; the row then gets two blank cells.
                MessageBox.Show("Script exception: " + ex.ToString());
                AddEmpty(row);
            }
        }
        private void AddEmpty(System.Windows.Documents.TableRow row)
        {
            row.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(string.Empty))));
            row.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(string.Empty))));
        }
        #endregion
    }
}
