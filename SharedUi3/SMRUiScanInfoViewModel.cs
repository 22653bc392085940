/*
 * Builds a read-only report for one scanned item as a FlowDocument, bound through Info. The
 * constructor sets the title from isSPE, has the item fill its info lists and then builds the
 * document. The document always holds a two-column table of field and value pairs. A second
 * four-column table of test scores follows only when the item has score entries, sorted by
 * ascending score and coloured by range. Locate opens Explorer with the item's file selected.
 */
using System.Windows.Documents;
using System.Windows.Media;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;
namespace Alvovio.Diag.Ui.Net3
{
    public class SMRUiScanInfoViewModel : WindowViewModel<SMRUiScanInfo>
    {
        private SmrItem _SmrItem;

        public string Title { get; set; }

        public string FileName
        {
            get
            {
                return _SmrItem.Name;
            }
        }

        public bool CanLocate { get { return _SmrItem.CanLocate; } }

        public FlowDocument Info { get; private set; }

        public SMRUiScanInfoViewModel(SmrItem smrItem, bool isSPE)
        {
            Title = isSPE ? "Alvovio Power Eraser" : "Alvovio Load Point Analysis";
            _SmrItem = smrItem;
            // FillInfoList is called before CreateFlowDocument, which reads the item's
            // FileInfoList and FileScoreList.
            smrItem.FillInfoList();
            CreateFlowDocument();
        }


        internal void Locate()
        {
            try
            {
                // The "/select," argument makes Explorer open the folder with the file
                // highlighted. The process is started non-elevated, and any exception is ignored,
                // so a failure leaves nothing shown.
                Process.LaunchNonElevated("explorer.exe", "/select," + _SmrItem.FilePath);
            }
            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// Info is assigned only here, during construction, so the document is built once per view
        /// model.
        /// </summary>
        private void CreateFlowDocument()
        {
            Info = new FlowDocument();
            System.Windows.Documents.Table table = CreateTable();
            Info.Blocks.Add(table);
            AddFileInfoTable(table);
            // With no score entries, the document holds only the file info table.
            if (_SmrItem.FileScoreList.Count > 0)
            {
                table = CreateTable();
                Info.Blocks.Add(table);
                AddRepInfoTable(table);
            }
        }

        private System.Windows.Documents.Table CreateTable()
        {
            // Both tables share the same font: Verdana at size 10.
            return new System.Windows.Documents.Table() { FontFamily = new FontFamily("Verdana"), FontSize = 10 };
        }

        private void AddFileInfoTable(System.Windows.Documents.Table table)
        {
            // The first column is fixed at 90 wide for the bold field names, and the second takes
            // the remaining width.
            table.Columns.Add(new TableColumn() { Width = new System.Windows.GridLength(90) });
            table.Columns.Add(new TableColumn());
            table.RowGroups.Add(new TableRowGroup());
            System.Windows.Documents.TableRow row;
            foreach (SmrItemInfo item in _SmrItem.FileInfoList)
            {
                row = new System.Windows.Documents.TableRow();
                var cell = new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(item.Field))) { FontWeight = System.Windows.FontWeights.Bold };
                row.Cells.Add(cell);
                row.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(item.Value))));
                table.RowGroups[0].Rows.Add(row);
            }
        }

        private void AddRepInfoTable(System.Windows.Documents.Table table)
        {
            // The four columns are Score 50, Test 250, Result 150 and Information auto, and they
            // match the four cells of RepHeader and RepTest.
            table.Columns.Add(new TableColumn() { Width = new System.Windows.GridLength(50) });
            table.Columns.Add(new TableColumn() { Width = new System.Windows.GridLength(250) });
            table.Columns.Add(new TableColumn() { Width = new System.Windows.GridLength(150) });
            table.Columns.Add(new TableColumn() { Width = System.Windows.GridLength.Auto });
            table.RowGroups.Add(new TableRowGroup());
            table.RowGroups[0].Rows.Add(RepHeader());
            // This sorts the item's own list in place, lowest score first, so the red and
            // goldenrod rows come to the top.
            _SmrItem.FileScoreList.Sort((s1, s2) => s1.Score.CompareTo(s2.Score) );
            // One DbLang is opened for all rows and disposed once the loop ends. Each row's Info
            // value goes through dbLang.Text to make the last column's text.
            using (DbLang dbLang = App.Current.Sdb.OpenDbLang(new ObjectName()))
                foreach (SmrItemScoreInfo smrItemFileScore in _SmrItem.FileScoreList)
                    table.RowGroups[0].Rows.Add(RepTest(dbLang, smrItemFileScore));
        }

        private System.Windows.Documents.TableRow RepTitle()
        {
            System.Windows.Documents.TableRow row = new System.Windows.Documents.TableRow();
            row.Cells.Add(new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run("Tests"))));
            row.Cells[0].ColumnSpan = 4;
            return row;
        }

        private System.Windows.Documents.TableRow RepHeader()
        {
            return new System.Windows.Documents.TableRow()
            {
                FontWeight = System.Windows.FontWeights.Bold,
                Cells = { new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run("Score")))
                        , new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run("Test")))
                        , new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run("Result")))
                        , new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run("Information"))) }
            };
        }

        private System.Windows.Documents.TableRow RepTest(DbLang dbLang, SmrItemScoreInfo smrItemFileScore)
        {
            return new System.Windows.Documents.TableRow()
            {
                // Cells Widths are somehow fixed on the first row: the header is added in the first row group.
                Cells = { new TableCell(GetScore(smrItemFileScore.Score))
                        , new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(smrItemFileScore.Test)))
                        , new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(smrItemFileScore.Result)))
                        , new TableCell(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(dbLang.Text(smrItemFileScore.Info)))) }
            };
        }

        /// <summary>
        /// Picks the text colour by range: below -100 is red, -100 to -1 is goldenrod, 0 to 99 is
        /// black, and 100 or more is green. For example, -150 is red, -100 is goldenrod, 0 is black
        /// and 100 is green.
        /// </summary>
        private System.Windows.Documents.Paragraph GetScore(int score)
        {
            System.Windows.Documents.Paragraph paragraph = new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(score.ToString()));
            if (score < -100)
                paragraph.Foreground = Brushes.Red;
            else if (score < 0)
                paragraph.Foreground = Brushes.Goldenrod;
            else if (score < 100)
                paragraph.Foreground = Brushes.Black;
            else
                paragraph.Foreground = Brushes.Green;
            return paragraph;
        }
    }
}
