/*
 * A report control that creates its view model and forwards its button click to CopyFilesClicked.
 */
namespace Alvovio.Diag.Ui.Net3 {
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LpaReport.xaml
    /// </summary>
    public partial class LpaReport : UserControl {
        public LpaReport() {
            InitializeComponent();
            DataContext = new LpaReportViewModel(this);
        }

        /// <summary>
        /// Null if DataContext is replaced by another type.
        /// </summary>
        private LpaReportViewModel ViewModel { get { return DataContext as LpaReportViewModel; } }

        private void Button_Click(object sender, RoutedEventArgs e) {
            ViewModel.CopyFilesClicked();
        }
    }
}
