using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for SMRUiRebooting.xaml
    /// </summary>
    public partial class SMRUiRebooting : UserControl
    {
        public SMRUiRebooting()
        {
            InitializeComponent();
        }
    }
}
