using System;
using System.Windows.Forms;
using System.Drawing;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using System.Collections.Generic;

namespace Alvovio.Diag.Ui.Net2
{
    //
    // Encapsulates status and test information for multiple columns tests. 
    //
    internal class DisplayRptTestMultipleCol
    {   
        /// <summary>
        /// Builds a table of test rows grouped by status, with an optional title line above it.
        /// </summary>
        private RptTestMultipleCol _RptTestMultipleCol;

        internal FlowLayoutPanel Control { get; private set; }

        /// <summary>
        /// Gives both the order of the status groups and the statuses that are shown at all. Rows
        /// with any other status are never displayed.
        /// </summary>
        private List<SdRptTbl.StatusType> _DisplayStatus
            = new List<SdRptTbl.StatusType>()
                {
                    SdRptTbl.StatusType.CriticalError,
                    SdRptTbl.StatusType.Warn,
                    SdRptTbl.StatusType.Ok,
                    SdRptTbl.StatusType.SkipWithPass,
                    SdRptTbl.StatusType.SkipWithoutPass
                };
        
        /// <summary>
        /// dbLang is not used here, so the header and row texts are shown as they are stored. The
        /// root panel is fixed to its preferred size once all parts are added.
        /// </summary>
        internal DisplayRptTestMultipleCol(DbLang dbLang, RptTestMultipleCol rptTestMultipleCol)
        {
            _RptTestMultipleCol = rptTestMultipleCol;

            CreateControl();

            if (!LtString.IsNullOrEmpty(_RptTestMultipleCol.Title))
            {
                Control.Controls.Add(CreateTitle());
            }

            Control.Controls.Add(CreateTestDetails());

            Control.Height = Control.PreferredSize.Height;
            Control.Width = Control.PreferredSize.Width;
        }

        //
        // Create the root FlowLayoutPanel control that will hold all test results.
        //
        private void CreateControl()
        {
            Control = new FlowLayoutPanel();
            Control.AutoSize = true;
            Control.FlowDirection = FlowDirection.TopDown;
            Control.WrapContents = false;
            Control.Margin = new Padding(0);
        }

        //
        // Create the status icon and the Title as a FlowLayoutPanel.
        //
        private FlowLayoutPanel CreateTitle()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.AutoSize = true;
            panel.FlowDirection = FlowDirection.LeftToRight;
            panel.WrapContents = false;

            panel.Controls.Add(CreateIcon(_RptTestMultipleCol.Status));
            panel.Controls.Add(new SdLabel(_RptTestMultipleCol.Title));

            panel.Height = panel.PreferredSize.Height;
            panel.Width = panel.PreferredSize.Width;

            return panel;
        }

        //
        // Create the status icon. The status is mapped to the name of an icon resource.
        // From that image the Control is built.
        //
        private PictureBox CreateIcon(SdRptTbl.StatusType status)
        {
            // If no icon name maps or the image is missing, an empty PictureBox is still returned
            // so that the layout keeps its place.
            PictureBox panel = new PictureBox();
            string icon = SdRptTbl.MapStatusToIcon(status);
            if (!string.IsNullOrEmpty(icon))
            {
                panel.Image = SdBitmap.GetBitMap("Alvovio.Diag.Ui.Net2.Images." + icon);
            }

            if (panel.Image != null)
            {
                // Scaled to 16x16 to match the other status icons.
                panel.Image = panel.Image.GetThumbnailImage(16, 16, null, IntPtr.Zero);

                panel.Margin = new Padding(0);
                panel.Size = panel.PreferredSize;
            }

            return panel;
        }

        //
        // Create each status group. The order in which they are displayed is
        // based on the _DisplayStatus list of StatusType values.
        // The method AddTests is called for each status.  It is responsible for adding all
        // the tests with that status. 
        // Display through a TableLayoutPanel control.
        //
        private TableLayoutPanel CreateTestDetails()
        {
            TableLayoutPanel panel = new TableLayoutPanel();
            panel.AutoSize = true;

            if (!LtString.IsNullOrEmpty(_RptTestMultipleCol.Title))
            {
                // Indents the table under the title only when a title is shown.
                panel.Margin = new Padding(20, 0, 0, 0);
            }

            panel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            panel.Controls.Add(new SdLabel("Status"), 0, 0);

            // Column 0 holds the status icon. Header columns start at 1, so data values line up
            // with their headers.
            int col = 1;
            // Add a header for each of the remaining columns.
            foreach (TestColHeader header in _RptTestMultipleCol.Headers)
            {
                panel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                panel.Controls.Add(new SdLabel(header.Title.Text), col++, 0);
            }

            // Only one row style is added. Rows after the first take the panel's default row
            // style.
            panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            // Row 0 is the header row. AddTests increments the index before it adds each row, so
            // data starts at row 1.
            int row = 0;
            foreach (SdRptTbl.StatusType s in _DisplayStatus)
            {
                row = AddTests( panel, row, s);
            }

            panel.Height = panel.PreferredSize.Height;
            panel.Width = panel.PreferredSize.Width;

            return panel;
        }

        //
        // Select all the TestRow objects with 'status' as the status value. Create SdLabel objects
        // for each value.  Display through a TableLayoutPanel panel control.
        //
        private int AddTests(TableLayoutPanel panel, int rowIndex, SdRptTbl.StatusType status)
        {
            // Returns the last row index it used, so the next status group continues below it. For
            // example, starting at 0 with 3 matching rows returns 3. With no matches, rowIndex
            // comes back unchanged.
            foreach (TestRow row in _RptTestMultipleCol.Rows.FindAll(p => p.Status == status))
            {
                rowIndex++;

                int col = 0;
                panel.Controls.Add(StatusIcon(status), col++, rowIndex);

                // Values fill columns 1 and onward in order. If a row has more values than there
                // are headers, extra columns are created with the default style.
                foreach (LtString col1 in row.Values)
                {
                    panel.Controls.Add(new SdLabel(col1.Text), col++, rowIndex);
                }
            }

            return rowIndex;
        }
        /// <summary>
        /// Same as CreateIcon, but used for each row.
        /// </summary>
        private PictureBox StatusIcon(SdRptTbl.StatusType status)
        {
            PictureBox panel = new PictureBox();
            string icon = SdRptTbl.MapStatusToIcon(status);
            if (!string.IsNullOrEmpty(icon))
            {
                panel.Image = SdBitmap.GetBitMap("Alvovio.Diag.Ui.Net2.Images." + icon);
            }

            if (panel.Image != null)
            {
                panel.Image = panel.Image.GetThumbnailImage(16, 16, null, IntPtr.Zero);

                panel.Margin = new Padding(0);
                panel.Size = panel.PreferredSize;
            }

            return panel;
        }
    }
}
