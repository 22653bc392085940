/*
 * Turns grid description objects into WinForms pieces: a Label from an ShText, padding from a
 * Thickness and an auto-size row style. Label text is resolved through the DbLang passed in, using
 * App.Current.Iso.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Grid;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    public class ShGridRow
    { }
    public class ShSimpleRow : ShGridRow
    { }

    public class ShExpanderRow : ShGridRow
    { }

    public class ShGridUi
    {
        public DbLang DbLang { get; private set; }

        public ShGridUi(DbLang dbLang)
        {
            DbLang = dbLang;
        }
        public Label CreateTextBlock(ShText shText)
        {
            Label txt = new Label();
            txt.Text = DbLang.Text(shText.Text, App.Current.Iso);
            txt.AutoSize = true;

            txt.Margin = ConvertThickness(shText.Margin);
            // The font is replaced only when ShFont is set; otherwise the label keeps its default
            // font.
            if (shText.ShFont != null)
            {
                txt.Font = new Font(shText.ShFont.FontFamily, shText.ShFont.Size, shText.ShFont.FontStyle);
            }

            return txt;
        }
        public static RowStyle CreateRowStyle()
        {
            return new RowStyle() { SizeType = SizeType.AutoSize, Height = 30 };
        }
        public static Padding ConvertThickness(Thickness thickness)
        {
            if (thickness != null)
            {
                // Each side is cast to int, so a fractional side such as 2.7 becomes 2. A null
                // thickness gives zero padding.
                return new Padding((int)thickness.Left, (int)thickness.Top, (int)thickness.Right, (int)thickness.Bottom);
            }
            return new Padding(0);
        }
    }
}
