/*
 * Builds the expanded view of one report the first time its expander shows content: a two-column
 * table of status, problem, solution and overview, a link to knowledge-base pages, and a Details
 * list with one display per test row. The build runs once, inside a single language database
 * session, and sets _ExpanderViewModel, _RptInfo and _TableLayoutPanel, which every later method
 * relies on. After building, the table is resized whenever the expander's client size changes, so
 * its text boxes rewrap to the new width.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Encapsulates information related to the current test report.
    /// </summary>
    internal class ReportDisplayViewModel
    {
        private TabForReportViewModel _TabForReportViewModel;
        private SdRpt _SdRpt;
        private RptInfo _RptInfo;

        /// <summary>
        /// Both stay null until content is first displayed.
        /// </summary>
        private TableLayoutPanel _TableLayoutPanel;
        private ExpanderViewModel _ExpanderViewModel;

        /// <summary>
        /// Multiline text boxes whose height SizeTable recomputes from their wrapped text.
        /// </summary>
        private List<TextBox> _ResizeTextBox = new List<TextBox>();
        
        /// <summary>
        /// Constructs a ReportDisplayViewModel.
        /// </summary>
        /// <param name="tabForReportViewModel"> The TabForReportViewModel object.</param>
        internal ReportDisplayViewModel(TabForReportViewModel tabForReportViewModel, ExpanderViewModel expanderViewModel, SdRpt sdRpt)
        {
            _TabForReportViewModel = tabForReportViewModel;
            _SdRpt = sdRpt;

            // Nothing is built here; the content waits until the expander first displays it.
            expanderViewModel.ContentDisplayed += new EventHandler(expanderViewModel_ContentDisplayed);
        }

        private void expanderViewModel_ContentDisplayed(object sender, EventArgs e)
        {
            _ExpanderViewModel = sender as ExpanderViewModel;

            // Unsubscribing makes the build run only once; removing a new delegate instance works
            // because delegates compare by target and method.
            _ExpanderViewModel.ContentDisplayed -= new EventHandler(expanderViewModel_ContentDisplayed);

            // SizeTable subtracts this padding's horizontal total, 15, from the width.
            _ExpanderViewModel.Content.Padding = new Padding(12, 3, 3, 3);
            _ExpanderViewModel.Content.AutoScroll = true;

            // The session lives only for the build; every lookup and translation happens inside
            // it.
            using (DbLang dbLang = App.Current.Sdb.OpenDbLang())
            {
                // RptInfo must be loaded first, as the table and the links read it.
                _RptInfo = SdVarClass.Lookup<RptInfo>(dbLang as Db, _SdRpt.RptInfoRowId, App.Current.ExecutionDir);

                SetTableLayoutPanel(dbLang);

                // Content flows top down, so the table, the link line, the Details label and the
                // test list stack in the order they are added.
                _ExpanderViewModel.Content.Controls.Add(_TableLayoutPanel);

                //Creates and adds the Kb links and records.
                CreateKbs(dbLang);
                CreateDetails(dbLang);
            }

            (_ExpanderViewModel.Control as Control).ClientSizeChanged += new EventHandler(ReportDisplayViewModel_ClientSizeChanged);
        }

        /// <summary>
        /// The table follows the expander width, and each tracked text box is measured again at
        /// its new width, so that wrapped text keeps the right height.
        /// </summary>
        private void ReportDisplayViewModel_ClientSizeChanged(object sender, EventArgs e)
        {
            SizeTable();
        }

        /// <summary>
        /// The table takes the width of the expander's content; its text boxes fill the second
        /// column and are as high as their text wrapped at that width.
        /// </summary>
        private void SizeTable()
        {
            // A client width of 400, padding of 15 and the default 3 pixel margins on each side
            // give a table width of 379.
            _TableLayoutPanel.Width = (_ExpanderViewModel.Control as Control).ClientSize.Width
                - _ExpanderViewModel.Content.Padding.Horizontal - _TableLayoutPanel.Margin.Horizontal;
            // Layout runs first so the anchored text boxes take the width of the percent column
            // before their text is measured.
            _TableLayoutPanel.PerformLayout();

            foreach (TextBox textBox in _ResizeTextBox)
            {
                using (Graphics g = textBox.CreateGraphics())
                {
                    // Measuring with a width limit wraps the text; a height of 27.4 is rounded up
                    // to 28.
                    SizeF sizeF = g.MeasureString(textBox.Text, textBox.Font, textBox.Width);
                    textBox.Height = Convert.ToInt32(Math.Ceiling(sizeF.Height));
                }
            }
            // The table height is read only after every box has its new height.
            _TableLayoutPanel.Height = _TableLayoutPanel.PreferredSize.Height;
        }

        private void SetTableLayoutPanel(DbLang dbLang)
        {
            //Sets up the TableLayoutPanel with two columns.
            //One for status, the other for problem, solution and overview.
            InitTableLayoutPanel();

            //Adds the status icon and text.
            _TableLayoutPanel.Controls.Add(new SdLabel("Status"), 0, 0);
            _TableLayoutPanel.Controls.Add(new SdLabel(TabForReportViewModel.GetTabStatusText(_TabForReportViewModel.Button,_SdRpt.Status,false)), 1, 0);
           
            //Adds the problem, solution and overview
            int row = 1;
            // Each call returns the next free row, and empty texts add no row; with only problem
            // and overview set they land in rows 1 and 2.
            row = AddAdditional(dbLang, row, "Problem", _RptInfo.Problem);
            row = AddAdditional(dbLang, row, "Solution", _RptInfo.Solution);
            row = AddAdditional(dbLang, row, "Overview", _RptInfo.Overview);

            // Sized once here, since the resize hook is added only after the build.
            SizeTable();
        }

        private void InitTableLayoutPanel()
        {
            _TableLayoutPanel = new TableLayoutPanel();
            _TableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            // The second column takes the rest of the width.
            _TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            _TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        }

        private int AddAdditional(DbLang dbLang, int row, string title, string status)
        {
            // Null or empty text leaves the row index unchanged.
            if (!string.IsNullOrEmpty(status))
            {
                _TableLayoutPanel.Controls.Add(new SdLabel(title), 0, row);

                LtString ltString = new LtString(status);
                // The stored text is translated into the current language before display.
                ltString.SetTranslation(App.Current.Iso, dbLang);

                TextBox textBox = new TextBox();
                textBox.BackColor = Color.White;
                textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
                textBox.Margin = new Padding(0);
                textBox.Multiline = true;
                textBox.ReadOnly = true;
                textBox.WordWrap = true;
                textBox.Text = ltString.Text;
                textBox.ScrollBars = ScrollBars.Both;
                // The box fills its cell; SizeTable gives it the height of its text.
                textBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;

                // Tracked so that SizeTable can size it, now and when the expander is resized.
                _ResizeTextBox.Add(textBox);  

                // Post-increment puts the box in this row and returns the one after it.
                _TableLayoutPanel.Controls.Add(textBox, 1, row++);
            }

            return row;
        }

        private void CreateKbs(DbLang dbLang)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.FlowDirection = FlowDirection.LeftToRight;
            panel.AutoSize = true;
            panel.WrapContents = false;

            LinkLabel link = new LinkLabel();
            link.AutoSize = true;
            link.Text = "Click here";
            link.Margin = new Padding(0);
            link.TextAlign = ContentAlignment.TopLeft;
            link.Click += new EventHandler(link_Click);
            // The menu has one item per knowledge-base entry, and the link's click handler decides
            // from its count what to do.
            link.ContextMenu = new ContextMenu(GetKbs(dbLang));
            panel.Controls.Add(link);

            Label label = new Label();
            label.AutoSize = true;
            label.Margin = new Padding(0);
            label.TextAlign = ContentAlignment.TopLeft;
            label.Text = "to go to the website for more information";
            panel.Controls.Add(label);

            _ExpanderViewModel.Content.Controls.Add(panel);
        }

        private void link_Click(object sender, EventArgs e)
        {
            LinkLabel link = sender as LinkLabel;

            // One entry opens its address directly, several show the menu just below the link, and
            // none does nothing.
            if (link.ContextMenu.MenuItems.Count == 1)
            {
                LaunchUrl(link.ContextMenu.MenuItems[0].Tag as string);
            }
            else if (link.ContextMenu.MenuItems.Count > 1)
            {
                link.ContextMenu.Show(link, new Point(0, link.Height));
            }
        }

        private void LaunchUrl(string url)
        {
            // Any exception from the launch is caught and ignored, so a failed launch leaves the
            // view running.
            try
            {
                Framework.WinApi.Process.LaunchFileOrURL(url, SystemView.Normal);
            }
            catch { }
        }

        private MenuItem[] GetKbs(DbLang dbLang)
        {
            List<MenuItem> menuItems = new List<MenuItem>();

            foreach (RptKb rptKb in _RptInfo.RptKbList)
            {
                LtString title = new LtString(rptKb.Title, App.Current.Iso, dbLang);
                MenuItem menuItem = new MenuItem(title.Text);
                menuItem.Click += new EventHandler(MenuItem_Click);
                // The Tag carries the address that the click handlers pass to LaunchUrl.
                menuItem.Tag = rptKb.Url;
                menuItems.Add(menuItem);
            }

            return menuItems.ToArray();
        }

        private void MenuItem_Click(object sender, EventArgs e)
        {
            LaunchUrl((sender as MenuItem).Tag as string);
        }

        private void CreateDetails(DbLang dbLang)
        {
            Label label = new Label();
            label.Text = "Details";
            label.Margin = new Padding(3, 5, 0, 0);
            _ExpanderViewModel.Content.Controls.Add(label);

            // Selects the test rows of this report's source, highest status value first, which
            // sets the order of the list.
            Sql sql = new Framework.Sql(dbLang, SdRowTbl.ToString());
            sql.Where.And(SdRowTbl.Source, SqlWhere.Operator.Eq, _SdRpt.Source.Name);
            sql.AddOrderBy(SdRowTbl.StatusI, SqlInst.OrderBy.Desc);

            FlowLayoutPanel outerPanel = new FlowLayoutPanel();
            outerPanel.AutoSize = true;
            outerPanel.FlowDirection = FlowDirection.TopDown;
            outerPanel.WrapContents = false;
            outerPanel.Margin = new Padding(8, 0, 0, 0);

            List<SdRow> sdRows = TableRow<SdRow, SdRowTbl>.LookupList(sql) as List<SdRow>;
            foreach (SdRow sdRow in sdRows)
            {
                object rptTest = SdVarClass.Lookup(dbLang, sdRow.VarClassRowId, App.Current.ExecutionDir);
                // Only exact type matches are shown; any other stored type is skipped.
                if (rptTest.GetType().Equals(typeof(RptTestSingleCol)))
                {
                    //Test types of RptTestSingleCol
                    DisplayRptTestSingleCol disp = new DisplayRptTestSingleCol(dbLang, rptTest as RptTestSingleCol);
                    outerPanel.Controls.Add(disp.Control);
                }
                else if (rptTest.GetType().Equals(typeof(RptTestMultipleCol)))
                {   
                    //Test types of RptTestMultipleCol
                    DisplayRptTestMultipleCol disp = new DisplayRptTestMultipleCol(dbLang, rptTest as RptTestMultipleCol);
                    outerPanel.Controls.Add(disp.Control);
                }            
            }

            // The test list goes below the Details label added at the top of this method.
            _ExpanderViewModel.Content.Controls.Add(outerPanel);
        }
    }
}
