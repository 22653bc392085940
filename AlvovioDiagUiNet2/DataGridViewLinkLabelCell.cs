/*
 * Shows a cell's formatted value as link text by rendering a private LinkLabel into a cached
 * bitmap and drawing that bitmap over the cell. Paint first lets the base cell draw background and
 * borders with empty values. It then rebuilds the cache through UpdateBuffer only when the cell
 * size or the text differs from the last render, and finally draws the bitmap at the cell's
 * location. Clicks reported by the inner label are forwarded through the cell's own LinkClicked
 * event, and the preferred size is taken from the label.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Alvovio.Diag.Ui.Net2
{
    public class DataGridViewLinkLabelCell : DataGridViewCell
    {
        /// <summary>
        /// Cached rendering of the cell, sized to the cell bounds of the last rebuild; null until
        /// the first Paint.
        /// </summary>
        private Bitmap buffer;

        /// <summary>
        /// Never shown on screen itself; it keeps the current text and is drawn into a bitmap on
        /// each rebuild.
        /// </summary>
        private LinkLabel link;

        /// <summary>
        /// Area inside the cached bitmap where the label image was placed, set by UpdateBuffer.
        /// </summary>
        private Rectangle linkBounds;

        /// <summary>
        /// Raised with this cell as sender and the label's LinkLabelLinkClickedEventArgs whenever
        /// the inner LinkLabel raises its own LinkClicked.
        /// </summary>
        public event EventHandler LinkClicked;

        public DataGridViewLinkLabelCell()
        {
            link = new LinkLabel();

            link.LinkClicked += new LinkLabelLinkClickedEventHandler(link_LinkClicked);
        }

        private void link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (LinkClicked != null)
            {
                LinkClicked(this, e);
            }
        }

        protected override void Paint(
            Graphics graphics,
            Rectangle clipBounds,
            Rectangle cellBounds,
            int rowIndex,
            DataGridViewElementStates dataGridViewElementState,
            object value,
            object formattedValue,
            string errorText,
            DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            // Empty strings are passed as value and formatted value so the base draws background,
            // borders and selection but no text; the text comes only from the bitmap.
            base.Paint(
                graphics,
                clipBounds,
                cellBounds,
                rowIndex,
                dataGridViewElementState,
                string.Empty,
                string.Empty,
                errorText,
                cellStyle,
                advancedBorderStyle,
                paintParts);

            // The bitmap is reused while the cell keeps the same size and text and rebuilt when
            // width, height or text changes.
            string text = Convert.ToString(formattedValue);

            if (buffer == null ||
                cellBounds.Width != buffer.Width ||
                cellBounds.Height != buffer.Height ||
                link.Text != text)
            {
                link.Text = text;
                // Setting the text before rebuilding matters, because UpdateBuffer renders
                // whatever the label holds at that moment.
                UpdateBuffer(cellBounds.Size);
            }

            graphics.DrawImage(buffer, cellBounds.Location);
        }

        protected override Size GetPreferredSize(
            Graphics graphics,
            DataGridViewCellStyle cellStyle,
            int rowIndex,
            Size constraintSize)
        {
            return link.GetPreferredSize(constraintSize);
        }

        private void UpdateBuffer(Size size)
        {
            Bitmap tempBuffer = new Bitmap(size.Width, size.Height);

            // The label is sized to the whole cell, so the rendered image normally matches the
            // buffer size.
            link.Size = size;

            // Rendering is skipped when the label has no positive area, which leaves the new
            // buffer blank.
            if ((link.Size.Width > 0) && (link.Size.Height > 0))
            {
                Bitmap linkImage = new Bitmap(link.Width, link.Height);
                link.DrawToBitmap(linkImage, new Rectangle(new Point(), link.Size));

                // Centers the label image in the buffer: a 100x20 buffer and an 80x16 image give
                // (10, 2); with equal sizes the offset is (0, 0).
                link.Location = new Point(
                    (tempBuffer.Width - linkImage.Width) / 2,
                    (tempBuffer.Height - linkImage.Height) / 2);

                Graphics tempBufferGraphics = Graphics.FromImage(tempBuffer);

                tempBufferGraphics.DrawImage(linkImage, link.Location);

                linkBounds = new Rectangle(
                    link.Location,
                    linkImage.Size);

                linkImage.Dispose();
            }

            // The old bitmap is disposed only after its replacement exists, so buffer is never
            // null once the first rebuild finishes.
            if (buffer != null)
            {
                buffer.Dispose();
            }

            buffer = tempBuffer;
        }
    }
}
