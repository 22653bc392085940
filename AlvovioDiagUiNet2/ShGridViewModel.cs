/*
 * Gives the ShGrid view model a settable FromGrid reference and nothing more.
 */
using Alvovio.Diag.Framework;
using static Alvovio.Diag.Framework.Language;
using Alvovio.Diag.Framework.Grid;
using System.Windows.Forms;


namespace  Alvovio.Diag.Ui.Net2
{
    public class ShGridViewModel : UserControlViewModel<ShGrid>
    {
        public ShGrid FromGrid { get; set; }
    }
}
