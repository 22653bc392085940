/*
 * Health widget control that builds a WidgetHealthViewModel over itself; the view model fills the
 * gauge lists once its Created event fires.
 */
using System.Windows.Controls;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for WidgetHealth.xaml
    /// </summary>
    public partial class WidgetHealth : UserControl
    {
        public WidgetHealth()
        {
            InitializeComponent();
            new WidgetHealthViewModel(this);
        }
    }
}
