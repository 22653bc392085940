/*
 * A label that grows taller, never shorter, before each paint to fit its word-wrapped text at the
 * current width.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    internal class WrappingLabel : Label
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            int height = TextRenderer.MeasureText(Text, Font, new Size(Width, 800), TextFormatFlags.WordBreak).Height;
            if (height > Height)
            {
                Height = height;
            }

            base.OnPaint(e);
        }
    }
}
