/*
 * Code-behind for the read-only home page view; it only loads its XAML, while
 * HomeReadOnlyViewModel supplies the data.
 */
using System.Windows;
using System.Windows.Controls;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for HomeReadOnly.xaml
    /// </summary>
    public partial class HomeReadOnly : UserControl
    {
        public HomeReadOnly()
        {
            InitializeComponent();
        }
    }
}
