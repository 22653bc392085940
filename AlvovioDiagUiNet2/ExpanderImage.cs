/*
 * A picture box that toggles an attached grid: each click swaps between the open image with the
 * grid shown and the closed image with the grid hidden. It starts in the closed state, and clicks
 * change nothing until InnerGrid has been assigned.
 */
using System.Drawing;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// This class describes the ExpanderImage
    /// </summary>
    public class ExpanderImage : System.Windows.Forms.PictureBox
    {
        #region Properties
        /// <summary>
        /// The click handler reads this flag to choose between Expand and Collapse, and only those
        /// two methods change it.
        /// </summary>
        public bool IsClosed { get; private set; }
        public string Closed { get; set; }
        public string Opened { get; set; }
        public ShGrid InnerGrid { get; set; }
        /// <summary>
        /// Prefix for the image resource names that are handed to SdBitmap.GetBitMap; Closed and
        /// Opened are this prefix plus a file name.
        /// </summary>
        internal const string UriBase = "Alvovio.Diag.Ui.Net2.Images";

        #endregion

        #region Public Methods
        /// <summary>
        /// Constructor
        /// </summary>
        public ExpanderImage()
        {
            IsClosed = true;
            InnerGrid = null;
            Closed = UriBase + ".ExpanderClosed.jpg";
            Opened = UriBase + ".ExpanderOpen.jpg";
            Image = SdBitmap.GetBitMap(Closed);
            this.Click += ExpanderImage_Click;
        }

        /// <summary>
        /// Handles the click event of ExpanderImage
        /// </summary>
        public void ExpanderImage_Click(object sender, System.EventArgs args)
        {
            if (IsClosed)
                Expand();
            else
                Collapse();
        }

        /// <summary>
        /// Expands the Inner Grid
        /// </summary>
        public void Expand()
        {
            // With no grid there is nothing to show, so the call returns early and IsClosed keeps
            // its value, which keeps the image and the state in step.
            if (InnerGrid == null)
                return;
            IsClosed = false;
            Image = Image = SdBitmap.GetBitMap(Opened);
            InnerGrid.Visible = true;
        }

        /// <summary>
        /// Collapse the Inner Grid
        /// </summary>
        public void Collapse()
        {
            if (InnerGrid == null)
                return;
            IsClosed = true;
            Image = Image = SdBitmap.GetBitMap(Closed);
            InnerGrid.Visible = false;
        }

        #endregion

    }
}
