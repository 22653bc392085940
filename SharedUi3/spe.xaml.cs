/*
 * Code-behind for the SPE control; the constructor only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

using static Alvovio.Diag.Ui.ViewModel;
using Alvovio.Diag.Framework;
using System.Windows.Controls.Primitives;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.WinApi;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for spe.xaml
    /// </summary>
    public partial class SPE : UserControl
    {
        public SPE()
        {
            InitializeComponent();
        }
    }
}
