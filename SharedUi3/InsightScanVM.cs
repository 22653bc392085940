/*
 * Resubmits the user's selected scan items for a reputation lookup on a background thread, then
 * turns the answers into a formatted document for the window. The constructor shows the Submitting
 * panel and copies the items. The Loaded event starts the worker, and its DoWork handler fills
 * _List. The completion handler runs back on the UI thread; it swaps the panels, builds one table
 * per returned file and raises a change for Info. _List is the only state the two threads share,
 * and it is read only after the work has finished.
 */
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Documents;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.Win.SMR;

namespace Alvovio.Diag.Ui.Net3
{
    public  class InsightScanVM : WindowViewModel<InsightScan>
    {
        #region Members

        /// <summary>
        /// Starts empty, so if the resubmit never assigns it, the finished document has no tables.
        /// </summary>
        private List<SmrFileRepEx> _List = new List<SmrFileRepEx>();
        private BackgroundWorker _Bw = null;
        private List<SmrItem> SmrItemList;

        private InsightScan View{get { return this.Control as InsightScan; }}

        public bool IsSubmitting { get; set; }
        public FlowDocument Info { get; private set; }

        #endregion
 
        // Resubmit Dialog
        public InsightScanVM(IEnumerable<SmrItem> smrItemList)
        {
            View.Submitting.Visibility = Visibility.Visible;
            View.DisplayResults.Visibility = Visibility.Collapsed;

            // Copied so that later changes to the caller's sequence do not alter what gets
            // submitted.
            SmrItemList = new List<SmrItem>(smrItemList);

            Loaded += InsightScanVM_Loaded;
        }

        void InsightScanVM_Loaded(object sender, object eventArgs)
        {
            _Bw = new BackgroundWorker();
            _Bw.RunWorkerCompleted += RepSubmitDone;
            _Bw.DoWork += RepSubmit;
            _Bw.RunWorkerAsync();
        }

        void RepSubmitDone(object sender, RunWorkerCompletedEventArgs e)
        {
            // Detaching the handlers leaves the finished worker with no delegates pointing at this
            // view model.
            _Bw.RunWorkerCompleted -= RepSubmitDone;
            _Bw.DoWork -= RepSubmit;

            View.Submitting.Visibility = Visibility.Collapsed;
            View.DisplayResults.Visibility = Visibility.Visible;

            Info = new FlowDocument();
            foreach (SmrFileRepEx file in _List)
            {
                // Each file gets its own table, which is added to the document before its rows are
                // filled in.
                System.Windows.Documents.Table table = CreateTable();
                Info.Blocks.Add(table);

                // AddFileInfo must run first, because it creates the columns and the row group
                // that AddInfo later writes into through RowGroups[0].
                AddFileInfo(table, file);
                AddRepInfo(table, file);                
            }

            OnPropertyChanged("Info");
        }

        void RepSubmit(object sender, DoWorkEventArgs e)
        {
            List<SmrFileRep> repFileList = new List<SmrFileRep>();

            // Setup Resubmit list
            foreach (SmrItem item in SmrItemList.FindAll(p => p.IsSelected == true))
            {
                // Only items marked selected are sent; with none selected, Resubmit is called with
                // an empty list.
                repFileList.Add(new SmrFileRep(item.FileId, item.FilePath, item.MD5, item.SHA256));
            }

            // Runs on the worker thread and touches no UI elements; RepSubmitDone reads the
            // result.
            _List = SmrFileRepEx.Resubmit(repFileList);
        }

        System.Windows.Documents.Table CreateTable()
        {
            System.Windows.Documents.Table retVal = new System.Windows.Documents.Table()
            {
                FontFamily = new System.Windows.Media.FontFamily("Verdana"),
                FontSize = 10,
            };
            return retVal;
        }

        void AddFileInfo(System.Windows.Documents.Table table, SmrFileRepEx smrFileRepEx)
        {
            // Two columns of 90 and 600 device-independent pixels, one for the field name and one
            // for the value.
            table.Columns.Add(new TableColumn() { Width = new GridLength(90) });
            table.Columns.Add(new TableColumn() { Width = new GridLength(600) });
            table.RowGroups.Add(new TableRowGroup());

            // The header row shows the file's full path, bold and underlined, spanning both
            // columns.
            TableCell cell1 = new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(smrFileRepEx.FullPath) { TextDecorations = System.Windows.TextDecorations.Underline }));
            cell1.FontWeight = FontWeights.Bold;
            cell1.ColumnSpan = 2;
            TableCell cell2 = new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run() { }));
            cell1.FontWeight = FontWeights.Bold;
            cell1.ColumnSpan = 2;

            System.Windows.Documents.TableRow row1 = new System.Windows.Documents.TableRow();
            row1.Cells.Add(cell1);
            row1.Cells.Add(cell2);
            table.RowGroups[0].Rows.Add(row1);

            // Each AddInfo call appends one name/value row, so every file gets MD5 and SHA256 rows
            // under its header.
            AddInfo(table, "MD5", smrFileRepEx.MD5Hash);                     
            AddInfo(table, "SHA256", smrFileRepEx.SHA256Hash);     
        }

        void AddRepInfo(System.Windows.Documents.Table table, SmrFileRepEx smrFileRepEx)
        {
            // The reputation and prevalence values are first mapped to translation keys and then
            // localized to the current language.
            using (DbLang lang = App.Current.Sdb.OpenDbLang())
            {
                AddInfo(table, "Reputation", lang.Text(Os.SmrLpTest.ConvertRepType(smrFileRepEx.SmrRep.Rep), App.Current.Iso));
                // A whitelisted file shows only the reputation row; any other reputation also gets
                // prevalence and a first-seen date in the current culture's short date format.
                if (smrFileRepEx.SmrRep.Rep != SmrRepTbl.RepType.WhiteListFile)
                {
                    AddInfo(table, "Prevalence", lang.Text(Os.SmrLpTest.ConvertPrevalenceType(smrFileRepEx.SmrRep.Prevalence), App.Current.Iso));
                    AddInfo(table, "First seen", smrFileRepEx.SmrRep.FirstSeen.ToShortDateString());
                }
            }
        }

        /// <summary>
        /// Appends a row with a bold field name and a plain value to the table's first row group,
        /// which must already exist.
        /// </summary>
        void AddInfo(System.Windows.Documents.Table table, string field, string value)
        {
            TableCell cell1 = new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(field)));
            cell1.FontWeight = FontWeights.Bold;
            TableCell cell2 = new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(value)));
            System.Windows.Documents.TableRow row = new System.Windows.Documents.TableRow();
            row.Cells.Add(cell1);
            row.Cells.Add(cell2);
            table.RowGroups[0].Rows.Add(row);
        }
    }
}
