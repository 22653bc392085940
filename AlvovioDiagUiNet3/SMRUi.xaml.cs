/*
 * Hosts the main window and vetoes closing while the view model reports the current view as not
 * closable, calling that view's close delegate instead.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for SMRUi.xaml
    /// </summary>
    public partial class SMRUi : Window
    {
        public SMRUi()
        {
            InitializeComponent();                     
        }

        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if ((this.DataContext as SMRUiViewModel).IsWindowClosable == false)
            {
                // Cancelling keeps the window open, and the CloseCurrentView delegate set by
                // DisplayPanel then decides what happens.
                e.Cancel = true;
                (this.DataContext as SMRUiViewModel).CloseCurrentView();
            }
        }
    }
}
