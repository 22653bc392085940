/*
 * Progress window for a save. Both the button and closing the window call Cancel on the
 * SavingViewModel found in DataContext.
 */
using System.Windows;
using System.Windows.Controls;


namespace Alvovio.Diag.Ui.Net3
{
    public partial class Saving : System.Windows.Window
    {
        public Saving()
        {
            InitializeComponent();
            // Hooking Closing here means that closing the window by any means reaches Cancel, not
            // only the button.
            this.Closing += this.Saving_Closing;
        }       

        private void Saving_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var dt_context = this.DataContext as SavingViewModel;
            dt_context.Cancel();          
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var dt_context = this.DataContext as SavingViewModel;
            dt_context.Cancel();
          
        }
    }
}
