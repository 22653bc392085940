/*
 * Welcome page of the wizard. It hides the Back button. Once the page is created, it runs the
 * application's initialization on a background worker, so the UI thread is not blocked. When that
 * work ends, it hides the plugin panel.
 */
using Alvovio.Diag.Framework;
using System.Windows.Forms;
using System.ComponentModel;

namespace Alvovio.Diag.Ui.Net2
{
    public class WizPageWelcomeViewModel : WizPageViewModel<PageWelcome>
    {
        public override string DisplayName
        {
            get { return "Welcome"; }
        }

        public override string Title
        {
            get { return "Welcome to Alvovio Diagnostic Tool"; }
        }

        public override bool IsBackVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Set from outside this class; it must be assigned before the background work completes,
        /// because the completion handler uses it.
        /// </summary>
        internal TableLayoutPanel PluginPanel
        {
            get; set; 
        }

        internal ProgressBar ProgressBar
        {
            get; set;
        }

        /// <summary>
        /// Started from the Created handler; its DoWork handler runs on a thread-pool thread.
        /// </summary>
        BackgroundWorker bw = new BackgroundWorker();

        internal WizPageWelcomeViewModel()
        {
            Created += WizPageWelcomeViewModel_Created;
        }

        void WizPageWelcomeViewModel_Created(object sender, object eventArgs)
        {
            // All handlers are attached before RunWorkerAsync, so no event of the worker can be
            // raised before its handler exists.
            bw.DoWork += bw_DoWork;
            bw.RunWorkerCompleted += bw_RunWorkerCompleted;
            bw.ProgressChanged += bw_ProgressChanged;            
            bw.WorkerReportsProgress = true;
            bw.RunWorkerAsync();
        }

        void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompleted is raised through the synchronization context of the thread that
            // started the worker, so the control may be changed here when that was the UI thread.
            PluginPanel.Visible  = false;
        }

        void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            (App.Current as App).InitAppInBackground();
        }
    }
}
