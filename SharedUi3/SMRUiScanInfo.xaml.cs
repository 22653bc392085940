/*
 * Window that shows the details of one scanned item. Its DataContext must be an
 * SMRUiScanInfoViewModel, because a right click on the text block calls that model's Locate. The
 * button closes the window.
 */
using Alvovio.Diag.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for SMRUiScanInfo.xaml
    /// </summary>
    public partial class SMRUiScanInfo : Window
    {
        public SMRUiScanInfo()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void TextBlock_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            (DataContext as SMRUiScanInfoViewModel).Locate();
        }

        #region UI Event Handlers
        
        private void FlowDocumentScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The original wheel event is marked handled and a new MouseWheel event is raised on
            // the viewer's parent, so scrolling over the document moves the enclosing container
            // instead of the viewer.
            e.Handled = true;
            MouseWheelEventArgs e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            e2.RoutedEvent = FlowDocumentScrollViewer.MouseWheelEvent;
            e2.Source = sender;
            (((sender as Control).Parent) as UIElement).RaiseEvent(e2);
        }

        #endregion
    }
}
