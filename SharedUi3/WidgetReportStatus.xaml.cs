/*
 * A status widget whose Update method can be attached as an event handler; it passes the call
 * through its view model, which refreshes the ScanStatus element.
 */
namespace Alvovio.Diag.Ui.Net3 {
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public partial class WidgetReportStatus : UserControl {
        public WidgetReportStatus() {
            InitializeComponent();
            DataContext = new WidgetReportStatusViewModel(this);
        }

        /// <summary>
        /// eventArgs must be an EventArgs or null, because any other type makes the cast throw.
        /// </summary>
        public void Update(object sender, object eventArgs) {
            ((WidgetReportStatusViewModel)DataContext).UILoaded(sender, (System.EventArgs)eventArgs);
        }
    }

    internal class WidgetReportStatusViewModel : ViewModel {
        private WidgetReportStatus _WidgetReportStatus;

        public WidgetReportStatusViewModel(WidgetReportStatus widgetReportStatus) {
            _WidgetReportStatus = widgetReportStatus;
        }

        public void UILoaded(object sender, System.EventArgs args) {
            _WidgetReportStatus.ScanStatus.Update(null);
        }
    }
}
