using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Interaction logic for AdvDebug.xaml
    /// </summary>
    public partial class AdvDebug : UserControl
    {
        /// <summary>
        /// Only loads the markup; each child control builds its own view model once its Source
        /// binding supplies an EpDebugModel.
        /// </summary>
        public AdvDebug()
        {
            InitializeComponent();
        }
    }
}
