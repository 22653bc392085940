/*
 * Defines the base of a report test entry, which carries a status and an id and can translate and
 * copy itself as text, and Rpt, which saves a reporter's results. Rpt.Write works inside one
 * database transaction: it stores the RptInfo summary, then the SdRpt header that refers to it,
 * then one serialized object and one status row per test entry.
 */
namespace Alvovio.Diag.Framework {
    using System;
    using Alvovio.Diag.Tables;
    using System.Text;

    public abstract class RptTest {

        public Alvovio.Diag.Tables.SdRptTbl.StatusType Status { get; set; }

        public RptTest() { Status = SdRptTbl.StatusType.Unknown; }

        public RptTest(string id, Alvovio.Diag.Tables.SdRptTbl.StatusType status) {
            Id = id;
            Status = status;
        }

        /// <summary>
        /// Id is left out of XML serialization; Rpt instead carries it in the ObjectName each entry
        /// is stored under.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Id { get; set; }
        public abstract void Translate(DbLang dbLang, string isoLang);
        public abstract void CopyToClipboard(System.Text.StringBuilder clipboardData);
    }



    public class Rpt {
        Alvovio.Diag.Tables.SdRpt _SdRpt;

        public Rpt() {
        }

        internal void Write(Db db, Reporter reporter) {
            Sql.TransactionBegin(db);
            _SdRpt = new Alvovio.Diag.Tables.SdRpt();
            // The summary is written first because its row id becomes the header's RptInfoRowId.
            _SdRpt.RptInfoRowId = WriteRptInfo(db, reporter);
            SetSdRpt(reporter);
            _SdRpt.Write(db);

            if (reporter.RptTestResultsList.Count == 0) WriteRptTestList(db, reporter);
            else WriteRptTestResultsList(db, reporter);
            Sql.TransactionEnd(db);
        }

        long WriteRptInfo(Db db, Reporter reporter) {
            RptInfo rptInfo = new RptInfo(reporter);
            return new SdVarClass(ScriptEngine.ScriptEngineDll, rptInfo, reporter.DecoratedSource).Write(db);
        }

        private void SetSdRpt(Reporter reporter) {
            _SdRpt.Category = reporter.Category;
            _SdRpt.ShortName = reporter.ShortName;
            _SdRpt.ForProduct = reporter.ForProduct;
            _SdRpt.Source = reporter.DecoratedSource;
            // Status is set before the title because the title fallback below matches on it.
            _SdRpt.Status = reporter.Status;
            // With no Title, uses the first title entry whose Status matches; with none matching
            // the title stays null.
            _SdRpt.Title = !string.IsNullOrEmpty(reporter.Title) ? reporter.Title : reporter.RptTitleList.Find(p => p.Status == _SdRpt.Status)?.Title;
        }

        private void WriteRptTestList(Db db, Reporter reporter) {
            long rowId;
            // A test that fails to store is skipped and the remaining tests are still written.
            foreach (RptTest rptTest in reporter.RptTestList) {
                try {
                    rowId = new SdVarClass(ScriptEngine.ScriptEngineDll, rptTest, new ObjectName(reporter.DecoratedSource.Name, rptTest.Id)).Write(db); ;
                    new Alvovio.Diag.Tables.SdRow(reporter.DecoratedSource, rptTest.Status, rowId).Write(db);
                } catch (Exception) { }
            }
        }

        void WriteRptTestResultsList(Db db, Reporter reporter) {
            long rowId;
            // Same storing as WriteRptTestList, but over the TestResults entries, which are chosen
            // whenever the reporter has any.
            foreach (TestResults rptTest in reporter.RptTestResultsList) {
                try {
                    rowId = new SdVarClass(ScriptEngine.ScriptEngineDll, rptTest, new ObjectName(reporter.DecoratedSource.Name, rptTest.Id)).Write(db);
                    new Alvovio.Diag.Tables.SdRow(reporter.DecoratedSource, rptTest.Status, rowId).Write(db);
                } catch (Exception) { }
            }
        }
    }
}
