/*
 * Code-behind for the report-saving form. The constructor loads the markup and then creates a
 * SaveReportViewModel for this control. Each button handler forwards its click to the matching
 * method of the view model found in DataContext.
 */
using System.Windows.Controls;
using System.Windows;
using Alvovio.Diag.Framework.WinApi;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;


namespace Alvovio.Diag.Ui.Net3
{
    public partial class SaveReport : System.Windows.Controls.UserControl
    {
        public SaveReport()
        {
            this.InitializeComponent();        
            // The instance is not stored in a field; the handlers below expect to find it as
            // DataContext.
            new SaveReportViewModel(this);          
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as SaveReportViewModel).ButtonSaveClicked();
        }

        private void ButtonUpload_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as SaveReportViewModel).ButtonUploadClicked();
        }

        private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as SaveReportViewModel).ButtonBrowseClicked();
        }

        private void ButtonOpenFileLocation_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as SaveReportViewModel).ButtonOpenFileLocationClicked();
        }

    }
}
