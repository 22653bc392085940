/*
 * Loads the menu control's XAML and constructs its WindowMenuViewModel with the control; the view
 * model is not kept in a field here.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for WindowMenu.xaml
    /// </summary>
    public partial class WindowMenu : UserControl
    {
        public WindowMenu()
        {
            InitializeComponent();
            new WindowMenuViewModel(this);
        }        
    }
}
