/*
 * Code-behind for the extended scan status control; it builds a ScanStatusExVM bound to itself and
 * routes clicks and updates through it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alvovio.Diag.Ui.Net3
{
    public partial class ScanStatusEx : UserControl
    {
        ScanStatusExVM ViewModel
        {
            get { return this.DataContext as ScanStatusExVM; }
        }

        public ScanStatusEx()
        {
            InitializeComponent();
            this.DataContext = new ScanStatusExVM(this);
        }

        private void ReportClick_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Each clickable TextBlock carries its ScanSubSection in Tag, and the view model then
            // opens that subsection's menu button.
            ViewModel.SubSectionClicked((sender as TextBlock).Tag as ScanSubSection);
        }

        public void Update(Window window = null)
        {
            ViewModel.Update(window);
        }

    }
}
