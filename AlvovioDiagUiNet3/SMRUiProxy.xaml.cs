/*
 * Proxy settings control that creates its own SMRUiProxyViewModel in the constructor, passing
 * itself as the owning control.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for SMRUiProxy.xaml
    /// </summary>
    public partial class SMRUiProxy : UserControl
    {
        public SMRUiProxy()
        {
            InitializeComponent();
            this.DataContext = new SMRUiProxyViewModel(this);
        }
    }
}
