using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Interaction logic for ScanTestUi.xaml
    /// </summary>
    public partial class ScanTestUi : UserControl
    {
         /// <summary>
         /// Holds no markup of its own; its view model has no state.
         /// </summary>
         public ScanTestUi()
        {
            InitializeComponent();
        }  
    }
}
