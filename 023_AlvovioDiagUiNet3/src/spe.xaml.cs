using System.Windows;
using System.Windows.Controls;

using Alvovio.Diag.Ui.ViewModel;
using AppUi;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.SocketConnection;
using System.Windows.Controls.Primitives;
using Alvovio.Diag.Tables;
using Alvovio.Smr3.Iface;
using Alvovio.Diag.LiveUpdate.Update;
using Alvovio.Diag.LiveUpdate.Agent;
using Alvovio.Diag.Framework.Utilities;
using Alvovio.Diag.Framework.WinApi;
using Alvovio.Diag.TaskInfrastructure;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for spe.xaml
    /// </summary>
    public partial class SPE : UserControl
    {
        /// <summary>
        /// Code-behind for the SPE menu page; the view model wires the menu button and the
        /// show/hide of the product view.
        /// </summary>
        public SPE()
        {
            InitializeComponent();
        }
    }
}
