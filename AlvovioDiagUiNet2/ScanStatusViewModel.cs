using System;
using System.Windows.Forms;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Fills a ScanStatus: for each reports page with reports (reports, validation reports) a
    /// link that opens it, with the count of failed and warning reports.
    /// </summary>
    internal class ScanStatusViewModel : UserControlViewModel<ScanStatus>
    {
        internal ScanStatusViewModel(ScanStatus scanStatus)
            : base(scanStatus)
        {
        }

        internal void Update()
        {
            Control.LinkPanel.Controls.Clear();

            AddScan(AppUi.Button.Reports, false);
            AddScan(AppUi.Button.ValidationReports, true);

            // Without results the user is told how to get some.
            Control.StatusLabel.Text = (Control.LinkPanel.Controls.Count == 0)
                ? "Check one or more products and scans options." + Environment.NewLine + "Then click the Start button."
                : "Click a link to view the scan results.";
            // A saved report (read-only) has no Start button: it is told that it holds no results.
            if (Control.LinkPanel.Controls.Count == 0 && App.Current.Sdb.IsReadOnly)
                Control.StatusLabel.Text = "This saved report holds no scan results.";
        }

        void AddScan(AppUi.Button button, bool isBestPractice)
        {
            if (!LibReports.AddReportsToUi(isBestPractice))
            {
                return;
            }

            int failed = 0;
            int warnings = 0;
            int total = 0;
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName(this)))
            {
                SqlWhere where = new SqlWhere();
                where.And<int>(SdRptTbl.CategoryI, isBestPractice ? SqlWhere.Operator.Equal : SqlWhere.Operator.NotEqual,
                    (int)SdProdScanTbl.CategoryType.PreProductBestPractice);
                foreach (SdRpt sdRpt in TableRow<SdRpt, SdRptTbl>.LookupList(db, where))
                {
                    total++;
                    if (sdRpt.Status == SdRptTbl.StatusType.Error || sdRpt.Status == SdRptTbl.StatusType.Exception)
                    {
                        failed++;
                    }
                    else if (sdRpt.Status == SdRptTbl.StatusType.Warning)
                    {
                        warnings++;
                    }
                }
            }

            LinkLabel link = new LinkLabel();
            link.AutoSize = true;
            link.Text = string.Format("{0}: {1} reports, {2} failed, {3} warnings",
                isBestPractice ? "Validation reports" : "Reports", total, failed, warnings);
            link.Tag = button;
            link.LinkClicked += new LinkLabelLinkClickedEventHandler(Link_LinkClicked);
            Control.LinkPanel.Controls.Add(link);
        }

        /// <summary>
        /// Opens the reports page of the link's button.
        /// </summary>
        void Link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AppUi.Button button = (AppUi.Button)(sender as LinkLabel).Tag;
            BrileRoUi2.Current.Navigate(button.ToString());
        }
    }
}
