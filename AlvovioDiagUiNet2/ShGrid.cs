using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// A grid of a report as shown here: a table that grows a row at a time, with cell borders;
    /// an ExpanderImage shows and hides it.
    /// </summary>
    public class ShGrid : TableLayoutPanel
    {
        public ShGrid()
        {
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            GrowStyle = TableLayoutPanelGrowStyle.AddRows;
        }
    }
}
