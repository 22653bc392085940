/*
 * Code-behind for the scan results window; its only logic hands mouse-wheel scrolling from the
 * embedded document viewer to its parent.
 */
using System.Windows;
using System.Windows.Input;
namespace Alvovio.Diag.Ui.Net3
{
    public partial class InsightScan : Window
    {
        #region Constructor
        
        public InsightScan()
        {
            InitializeComponent();
        }
        #endregion

        private void FlowDocumentScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the preview handled stops the viewer from scrolling itself; a copy with the
            // same delta is raised on the parent as a bubbling wheel event instead.
            e.Handled = true;

            MouseWheelEventArgs args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            args.RoutedEvent = UIElement.MouseWheelEvent;
            args.Source = sender;

            ((sender as System.Windows.Controls.Control).Parent as UIElement).RaiseEvent(args);
        }
    }
}
