/*
 * Outer view model that hosts the home tab and a panel area. On Created it adds SPEMainViewModel
 * as the first entry, takes the panel from its SMRUi control and shows home. A silent run is
 * handed to that first entry, and then this window closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Ui.Net3
{
    public class SPEUiViewModel : SMRUiViewModel
    {
        public new string Title
        {
            get
            {
                return "Alvovio Power Eraser";
            }
        }

        public SPEUiViewModel()
        {
            // Constructor
            this.Created += new ViewModelEventHandler(SPEUiViewModel_Created);
        }

        private void SPEUiViewModel_Created(object sender, object eventArgs)
        {
            // Construct these UI Control for each tab
            SMRUiList.Add(new SPEMainViewModel(this));

            Panel = (this.Control as SMRUi).Panel;

            DisplayHome();
        }

        public override void RunningSilent(object sender, object eventArgs)
        {
            (SMRUiList[0] as SPEMainViewModel).Silent(sender, eventArgs);  // home window

            this.Close(this);  // close the UI
        }
    }
}
