/*
 * Loads the shared host control from its markup; SharedWindowViewModel fills its SymHelpView panel
 * with the selected page.
 */
using System.Windows;
using System.Windows.Controls;
namespace Alvovio.Diag.Ui.Net3
{
    public partial class SharedWindow : UserControl
    {
        public SharedWindow()
        {
            InitializeComponent();
        }
    }
}
