/*
 * Specializes SMRUiViewModel with its own title. Once the control is created, it wires the SMRUi
 * panel and an SPEUiMainViewModel, shows the home view and sizes the window.
 */
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Tables;
using Alvovio.Help;

namespace Alvovio.Diag.Ui.Net2
{
    public class SPEUiViewModel : SMRUiViewModel
    {
        public SPEUiViewModel()
            : base()
        {
            Created += SPEUiViewModel_Created;
            Title = "Alvovio Power Eraser";
        }


        void SPEUiViewModel_Created(object sender, object eventArgs)
        {
            Panel = ((SMRUi)Control).Panel;
            UiMainViewModel = new SPEUiMainViewModel(this);

            // The home view is shown first so that the panel's PreferredSize covers its content.
            // The window then gets 50 pixels more than that size in each direction.
            DisplayHome();
            ((SMRUi)Control).Height = Panel.PreferredSize.Height + 50;
            ((SMRUi)Control).Width = Panel.PreferredSize.Width + 50;
        }
    }
}
