/*
 * Dialog window that hands its work to an OpenReportViewModel, which the constructor creates with
 * this window as its owner. SDBFileName and SourceFile read straight through to that view model.
 * The constructor that takes a source file sets it after the parameterless one has built the view
 * model. The Loaded event and the Cancel button are passed on to the view model, and Cancel closes
 * this window.
 */
using System.Windows;
namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for openreport.xaml
    /// </summary>
    public partial class OpenReport : Window, IOpenReportFileUi
    {
        public string SDBFileName
        {
            get
            {
                // If DataContext is replaced by an object of another type, the cast gives null and
                // this getter throws.
                return (DataContext as OpenReportViewModel).SDBFileName;
            }
        }

        public string SourceFile
        {
            get
            {
                return (DataContext as OpenReportViewModel).SourceFile;
            }
        }

        public OpenReport()
        {
            InitializeComponent();
            DataContext = new OpenReportViewModel(this);
        }

        public OpenReport(string sourcefile)
            : this()
        {
            (DataContext as OpenReportViewModel).SourceFile = sourcefile;
        }

        public void CloseDialog()
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as OpenReportViewModel).Loaded();
        }

        #region UI Event Handlers

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as OpenReportViewModel).CancelClicked();
        }

        #endregion
    }

}
