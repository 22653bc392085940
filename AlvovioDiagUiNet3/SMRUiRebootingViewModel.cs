/*
 * Shows the rebooting view briefly and then closes the window. When the view loads, a
 * BackgroundWorker sleeps 500 ms off the UI thread, and its completion handler calls Exit on the
 * owning SMRUiViewModel.
 */
using System.ComponentModel;
using System.Threading;

namespace Alvovio.Diag.Ui.Net3
{
    class SMRUiRebootingViewModel : UserControlViewModel<SMRUiRebooting>
    {
        private SMRUiViewModel _SMRUiViewModel;
        private BackgroundWorker bw = new BackgroundWorker();

        internal SMRUiRebootingViewModel(SMRUiViewModel sMRUiViewModel)
        {
            _SMRUiViewModel = sMRUiViewModel;
            Loaded += new ViewModelEventHandler(SMRUiRebootingViewModel_Loaded);
        }

        void SMRUiRebootingViewModel_Loaded(object sender, object eventArgs)
        {
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            // The handlers are attached before starting so that completion cannot be missed.
            // Sleeping in DoWork keeps the UI thread free to draw the view in the meantime.
            bw.RunWorkerAsync();
        }

        void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _SMRUiViewModel.Exit();
        }

        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(500);
        }
    }
}
