using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// One tab of a reports page: the reports of the page's button (validation reports are the
    /// best practice category, the other reports all other categories) with one status, or with
    /// any status. Each report is a section that shows its details when opened.
    /// </summary>
    internal class TabForReportViewModel
    {
        /// <summary>
        /// The category of the best practice (validation) reports.
        /// </summary>
        const int BestPracticeCategory = (int)SdProdScanTbl.CategoryType.PreProductBestPractice;

        readonly SdRptTbl.StatusType? _Status;
        FlowLayoutPanel _ReportPanel;

        internal AppUi.Button Button { get; private set; }

        internal SdTabPage TabPage { get; private set; }

        /// <summary>
        /// The tab of every report of the button.
        /// </summary>
        internal TabForReportViewModel(AppUi.Button button)
            : this(button, null)
        {
        }

        internal TabForReportViewModel(AppUi.Button button, SdRptTbl.StatusType? status)
        {
            Button = button;
            _Status = status;

            TabPage = new SdTabPage();
            TabPage.DataContext = this;
            TabPage.Text = (status == null) ? GetTabStatusText(button, SdRptTbl.StatusType.All, true) : GetTabStatusText(button, status.Value, true);

            _ReportPanel = new FlowLayoutPanel();
            _ReportPanel.AutoScroll = true;
            _ReportPanel.Dock = DockStyle.Fill;
            _ReportPanel.FlowDirection = FlowDirection.TopDown;
            _ReportPanel.WrapContents = false;
            TabPage.Controls.Add(_ReportPanel);

            AddReports();
        }

        /// <summary>
        /// The text of a status: as a tab title (isTab) or beside one report.
        /// </summary>
        internal static string GetTabStatusText(AppUi.Button button, SdRptTbl.StatusType status, bool isTab)
        {
            switch (status)
            {
                case SdRptTbl.StatusType.Ok:
                case SdRptTbl.StatusType.ConfigOk:
                case SdRptTbl.StatusType.SkipWithPass:
                    return "Passed";
                case SdRptTbl.StatusType.Error:
                case SdRptTbl.StatusType.Exception:
                    return isTab ? "Failed" : "Failed - attention required";
                case SdRptTbl.StatusType.Warning:
                    return isTab ? "Warnings" : "Warning";
                case SdRptTbl.StatusType.NoData:
                    return isTab ? "In Progress" : "No data";
                case SdRptTbl.StatusType.Skipped:
                    return "Skipped";
                case SdRptTbl.StatusType.Info:
                    return "Information";
                case SdRptTbl.StatusType.All:
                    return ((int)button == (int)AppUi.Button.ValidationReports) ? "All Validations" : "All Reports";
                default:
                    return "Unknown";
            }
        }

        void AddReports()
        {
            if (App.Current.Sdb == null || !App.Current.Sdb.IsPresent)
            {
                return;
            }

            List<SdRpt> reports;
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName(this)))
            {
                SqlWhere where = new SqlWhere();
                where.And<int>(SdRptTbl.CategoryI,
                    ((int)Button == (int)AppUi.Button.ValidationReports) ? SqlWhere.Operator.Equal : SqlWhere.Operator.NotEqual,
                    BestPracticeCategory);
                if (_Status != null)
                {
                    where.And<int>(SdRptTbl.StatusI, SqlWhere.Operator.Equal, (int)_Status.Value);
                }
                reports = TableRow<SdRpt, SdRptTbl>.LookupList(db, where) as List<SdRpt>;
            }
            if (reports == null)
            {
                return;
            }

            // The worst status first, then by title.
            reports.Sort((a, b) =>
            {
                int byStatus = ((int)b.Status).CompareTo((int)a.Status);
                return (byStatus != 0) ? byStatus : string.Compare(a.Title, b.Title, StringComparison.CurrentCulture);
            });

            using (DbLang dbLang = App.Current.OpenDbLang())
            {
                foreach (SdRpt sdRpt in reports)
                {
                    AddReport(sdRpt, dbLang);
                }
            }
        }

        /// <summary>
        /// A section per report: its status icon and title as header, the details as content.
        /// </summary>
        void AddReport(SdRpt sdRpt, DbLang dbLang)
        {
            ExpanderViewModel expanderViewModel = new ExpanderViewModel(_ReportPanel);
            Expander expander = expanderViewModel.Control;

            PictureBox statusIcon = new PictureBox();
            string icon = SdRptTbl.MapStatusToIcon(sdRpt.Status);
            if (!string.IsNullOrEmpty(icon))
            {
                Image image = SdBitmap.GetBitMap("Alvovio.Diag.Ui.Net2.Images." + icon);
                if (image != null)
                {
                    statusIcon.Image = image.GetThumbnailImage(16, 16, null, IntPtr.Zero);
                }
            }
            statusIcon.Size = new Size(16, 16);
            statusIcon.Margin = new Padding(3);

            Label title = new SdLabel(sdRpt.Title).Translate(dbLang, App.Current.Iso);
            title.Margin = new Padding(3);
            title.Cursor = Cursors.Hand;
            title.Click += (sender, e) =>
            {
                expanderViewModel.HeaderClicked();
                expander.Toggle();
            };
            expanderViewModel.HeaderLabel = title;

            expanderViewModel.Header.Controls.Add(statusIcon);
            expanderViewModel.Header.Controls.Add(title);

            new ReportDisplayViewModel(this, expanderViewModel, sdRpt);

            expander.Width = Math.Max(_ReportPanel.ClientSize.Width - expander.Margin.Horizontal, 200);
            _ReportPanel.Controls.Add(expander);
        }
    }
}
