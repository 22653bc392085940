/*
 * When its form loads, this view model takes the selected items it was given and resubmits them on
 * a background worker to get reputation results. It then fills the form's panel1 with one bordered
 * block per result. Each block shows the file path, the MD5 and SHA-256 hashes and the reputation,
 * and adds prevalence and first-seen date when the reputation is known. The worker hands its
 * result over through _List: RepSubmit writes it and RepSubmitDone reads it, so the panel is built
 * only after the lookup completes. Labels are translated through a DbLang that stays open while
 * the panel is being built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net2
{
    [Language.Localize]
    public class InsightScanVM : FormViewModel<InsightScan>
    {
        #region Properties
        public bool IsSubmitting { get; set; }
        BackgroundWorker _Bw;
        /// <summary>
        /// Starts as an empty list, so if RepSubmit never assigns it, the completion handler builds
        /// an outer table with no rows.
        /// </summary>
        List<SmrFileRepEx> _List = new List<SmrFileRepEx>();
        List<LpSmrItem> SmrItemList;
        #endregion

        #region
        public InsightScanVM(IEnumerable<LpSmrItem> smrItemList)
        {
            // The constructor copies the items into a List so that FindAll can run on them later;
            // later changes to the caller's sequence do not reach this list.
            SmrItemList = new List<LpSmrItem>(smrItemList);
            Loaded += InsightScanVM_Loaded;
        }

        void InsightScanVM_Loaded(object sender, object eventArgs)
        {
            // A new worker is created on each Loaded event, and RepSubmitDone removes both of its
            // handlers again.
            _Bw = new BackgroundWorker();
            _Bw.RunWorkerCompleted += RepSubmitDone;
            _Bw.DoWork += RepSubmit;

            _Bw.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread and touches no controls. Only items whose IsSelected is set
        /// become SmrFileRep records, and with none selected Resubmit receives an empty list.
        /// </summary>
        void RepSubmit(object sender, DoWorkEventArgs e)
        {
            List<SmrFileRep> fileList = new List<SmrFileRep>();

            foreach (var rec in SmrItemList.FindAll(p => p.IsSelected))
            {
                fileList.Add(new SmrFileRep(rec.FileId, rec.FilePath, rec.MD5, rec.SHA256));
            }

            _List = SmrFileRepEx.Resubmit(fileList);
        }

        void RepSubmitDone(object sender, RunWorkerCompletedEventArgs e)
        {
            _Bw.RunWorkerCompleted -= RepSubmitDone;
            _Bw.DoWork -= RepSubmit;

            // This runs on the thread that started the worker, which makes it the place where the
            // form's controls are rebuilt.
            TableLayoutPanel _TableLayout = (Control as InsightScan).panel1;

            _TableLayout.Margin = new Padding(50, 0, 50, 0);
            // SuspendLayout and ResumeLayout bracket the clear and the rebuild, so the panel lays
            // out once at the end instead of after every added control.
            _TableLayout.SuspendLayout();
            _TableLayout.Controls.Clear();

            using (DbLang dbLang = App.Current.OpenDbLang())
            {
                // The outer table has a single 450-pixel column and grows by adding rows, so each
                // result's inner table lands on its own row. AutoScroll lets a long result list
                // scroll.
                TableLayoutPanel _OuterTableLayout = CreateOuterTable();

                foreach (SmrFileRepEx rec in _List)
                {
                    TableLayoutPanel _tableLayout = CreateInnerTable();

                    AddFileInfo(_tableLayout, rec, dbLang, App.Current.Iso);
                    AddRepInfo(_tableLayout, rec, dbLang, App.Current.Iso);

                    _OuterTableLayout.Controls.Add(_tableLayout);
                }

                _TableLayout.Controls.Add(_OuterTableLayout);
            }

            _TableLayout.ResumeLayout();
        }

        private TableLayoutPanel CreateOuterTable()
        {
            return new TableLayoutPanel
            {
                Font = new Font("Verdana", 8.0f),
                ColumnCount = 1,
                RowCount = 1,
                GrowStyle = TableLayoutPanelGrowStyle.AddRows,
                Dock = DockStyle.Fill,
                CellBorderStyle = TableLayoutPanelCellBorderStyle.Single,
                AutoScroll = true,
                ColumnStyles = 
			    {
				    new ColumnStyle(SizeType.Absolute, 450)
			    },
                RowStyles = 
			    {
				    new RowStyle(SizeType.AutoSize)
			    }
            };
        }

        /// <summary>
        /// The inner table has a 90-pixel name column and a 300-pixel value column. Because it
        /// grows by rows, each AddInfo call fills one new row with its two labels.
        /// </summary>
        private TableLayoutPanel CreateInnerTable()
        {
            return new TableLayoutPanel
            {
                Font = new Font("Verdana", 8.0f),
                ColumnCount = 2,
                RowCount = 1,
                GrowStyle = TableLayoutPanelGrowStyle.AddRows,
                Margin = new Padding(0),
                Dock = DockStyle.Fill,
                ColumnStyles = 
			    {
				    new ColumnStyle(SizeType.Absolute, 90),
				    new ColumnStyle(SizeType.Absolute, 300),
			    },
                RowStyles = 
			    {
				    new RowStyle(SizeType.AutoSize)
			    }
            };
        }

        /// <summary>
        /// The path label spans both columns, so it takes a full row as the block header. The MD5
        /// and SHA-256 rows follow it.
        /// </summary>
        private void AddFileInfo(TableLayoutPanel table, SmrFileRepEx smrFileRepEx, DbLang dbLang, string iso)
        {
            Label label = new Label();
            label.Text = smrFileRepEx.FullPath;
            label.Font = new Font("Verdana", 7.0f, FontStyle.Bold | FontStyle.Underline);

            label.Dock = DockStyle.Fill;
            label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            table.Controls.Add(label);
            table.SetColumnSpan(label, 2);

            AddInfo(table, dbLang.Text("MD5_LT", iso), smrFileRepEx.MD5Hash, dbLang, iso);
            AddInfo(table, dbLang.Text("SHA256_LT", iso), smrFileRepEx.SHA256Hash, dbLang, iso);
        }

        private void AddRepInfo(TableLayoutPanel table, SmrFileRepEx smrFileRepEx, DbLang dbLang, string iso)
        {
            // The reputation value is converted to text and translated before it is passed as the
            // value. AddInfo translates only the field name.
            LtString repType = new LtString(Os.SmrLpTest.ConvertRepType(smrFileRepEx.SmrRep.Rep));
            AddInfo(table, "Reputation_LT", repType.SetTranslation(iso, dbLang), dbLang, iso);

            // Prevalence and first-seen date are added only for a known reputation. A block for an
            // unknown file therefore holds its path row plus three rows: MD5, SHA-256 and
            // Reputation.
            if (smrFileRepEx.SmrRep.Rep != SmrRepTbl.RepType.Unknown)
            {
                LtString prevalence = new LtString(Os.SmrLpTest.ConvertPrevalenceType(smrFileRepEx.SmrRep.Prevalence));
                AddInfo(table, "Prevalence_LT", prevalence.SetTranslation(iso, dbLang), dbLang, iso);
                AddInfo(table, "FirstSeen_LT", smrFileRepEx.SmrRep.FirstSeen.ToShortDateString(), dbLang, iso);
            }
        }

        /// <summary>
        /// Adds exactly two labels: the name goes into the first column and the value into the
        /// second. The field argument is always run through LtString translation.
        /// </summary>
        private void AddInfo(TableLayoutPanel table, string field, string value, DbLang dbLang, string iso)
        {
            Label labelName = new Label();
            labelName.Text = new LtString(field).SetTranslation(iso, dbLang);
            labelName.Font = new Font("Verdana", 7.0f, FontStyle.Bold);
            labelName.Dock = DockStyle.Fill;
            table.Controls.Add(labelName);

            Label labelValue = new Label();
            labelValue.Text = value;
            labelValue.Font = new Font("Verdana", 7.0f);
            labelValue.Dock = DockStyle.Fill;
            table.Controls.Add(labelValue);
        }
        #endregion

    }
}
