using System;
using System.Windows.Forms;
using System.Drawing;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net2
{
    //
    // The only difference between RptTestSingleCol and RptTestMultipleCol
    // is the display.  For RptTestSingleCol there are no test attributes
    // and so only one line is displayed.
    //
    internal class DisplayRptTestSingleCol
    {
        /// <summary>
        /// Shows one test as a single line: a status icon followed by a label.
        /// </summary>
        private RptTestSingleCol _RxTestSingleCol;

        internal FlowLayoutPanel Control { get; private set; }

        internal DisplayRptTestSingleCol(DbLang dbLang, RptTestSingleCol rptTestSingleCol)
        {
            _RxTestSingleCol = rptTestSingleCol;
            // The translation must be set before AddText reads Col1.Text. This call changes the
            // object that was passed in.
            _RxTestSingleCol.Col1.SetTranslation(App.Current.Iso, dbLang);

            CreateControl();
            
            // The icon is added before the text so that it appears to the left in the
            // left-to-right flow.
            AddIcon();

            AddText();
        }

        //
        // Create the root FlowLayoutPanel control that will hold all test results.
        //
        private void CreateControl()
        {
            Control = new FlowLayoutPanel();
            Control.AutoSize = true;
            Control.FlowDirection = FlowDirection.LeftToRight;
            Control.WrapContents = false;
        }

        //
        // Create the status icon. The status is mapped to the name of an icon resource.
        // From that image the Control is built.
        //
        private void AddIcon()
        {
            PictureBox panel = new PictureBox();
            string icon = SdRptTbl.MapStatusToIcon(_RxTestSingleCol.Status);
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

            Control.Controls.Add(panel);
        }

        //
        // Display through a Label control.
        //
        private void AddText()
        {
            Label panel = new Label();
            panel.Text = _RxTestSingleCol.Col1.Text;
            panel.Margin = new Padding(0);
            panel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // AutoSize lets the label take the width of the translated text instead of its default
            // size.
            panel.AutoSize = true;
            
            Control.Controls.Add(panel);
        }
    }
}
