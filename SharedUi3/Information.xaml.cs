/*
 * Stops the document viewer from consuming mouse-wheel scrolling and passes each wheel event up to
 * its parent element.
 */
namespace Alvovio.Diag.Ui.Net3 {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class Information : UserControl {
        public Information() {
            InitializeComponent();
        }
        private void FlowDocumentScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            // Marking the preview handled keeps the viewer from scrolling, and raising a copy on
            // the parent lets an outer element handle the wheel instead.
            e.Handled = true;
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            ((sender as Control).Parent as UIElement).RaiseEvent(eventArg);
        }
    }
}
