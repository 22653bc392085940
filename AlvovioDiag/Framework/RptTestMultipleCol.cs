/*
 * Holds a table-shaped report test: a translatable title, column headers and rows, each row
 * carrying its own status and a list of cell values. AddTestRow folds each row's status into the
 * table's Status, Translate passes the language to every part, and CopyToClipboard renders the
 * table as tab-separated text.
 */
namespace Alvovio.Diag.Framework {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Alvovio.Diag.Framework.MovedToApp;
    using S = Alvovio.Diag.Tables.SdRptTbl;

    public class RptTestMultipleCol : RptTest {
        
        public LtString Title { get; set; }
        public List<TestColHeader> Headers { get; set; }
        public List<TestRow> Rows { get; set; }

		public RptTestMultipleCol() { 
            Status = S.StatusType.Unknown;
            Headers = new List<TestColHeader>();
            Rows = new List<TestRow>();
        }

		public RptTestMultipleCol(List<TestColHeader> headers) : this() {
            Headers = headers;
        }

        public RptTestMultipleCol(string id) : this() {
            Id = id;
        }

        public RptTestMultipleCol(string id, string title) : this(id) {
            Title = new LtString(title);
        }

        public RptTestMultipleCol(string id, string title, List<TestColHeader> headers) : this(id, title) {
            Headers = headers;
        }

        /// <summary>
        /// Status is recomputed from its previous value and the row's status through
        /// S.UpdateStatus, so rows added straight to Rows leave Status unchanged.
        /// </summary>
        public void AddTestRow(TestRow testRow) {
            Rows.Add(testRow);
            Status = S.UpdateStatus(Status, testRow.Status);
        }

        public override void Translate(DbLang dbLang, string isoLang) {
            // Title is null when built by a constructor without a title, and is then
            // skipped.
            if (Title != null) Title.SetTranslation(isoLang, dbLang);
            foreach (TestColHeader th in Headers) th.Translate(dbLang, isoLang);
            foreach (TestRow tr in Rows) tr.Translate(dbLang, isoLang);
        }

        /// <summary>
        /// Output is a line with the status name and title, a header line of Status then each
        /// column title, and one line per row of status then cell texts; each of the later lines
        /// begins with a tab and each field in them ends with one.
        /// </summary>
        public override void CopyToClipboard(StringBuilder clipboardData) {
            string header = string.Format("{0}    {1}", Enum.GetName(typeof(S.StatusType), Status), Title);
            clipboardData.AppendLine(header);

            StringBuilder header2 = new StringBuilder();
            header2.Append("\tStatus\t");
            foreach (TestColHeader th in Headers) {
                header2.Append(th.Title);
                header2.Append("\t");
            }
            clipboardData.AppendLine(header2.ToString());

            StringBuilder row;
            foreach (TestRow tr in Rows) {
                row = new StringBuilder();
                row.Append("\t");
                row.Append(Enum.GetName(typeof(S.StatusType), tr.Status));
                row.Append("\t");
                foreach (LtString item in tr.Values) {
                    row.Append(item.Text);
                    row.Append("\t");
                }
                clipboardData.AppendLine(row.ToString());
            }
        }

    }
}
