/*
 * Runs start-up work on a BackgroundWorker while a progress bar and a status line report on it. On
 * Created the worker is wired and started. The background pass initializes the app, loads plug-ins
 * and waits for the data patcher, and it forwards each plug-in message as a progress report. A
 * Summary message sets the bar's maximum from its count, and any other message advances the bar by
 * one. When the work ends the view closes itself, unless it threw, in which case the view stays
 * open and shows the error text.
 */
using System.ComponentModel;
using System.Linq;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    public class LoadPluginsViewModel : UserControlViewModel<LoadPlugins>
    {
        private BackgroundWorker bw = new BackgroundWorker();
        private double _ProgressBarValue;
        private int _ProgressBarMax;
        private int _ProgressBarMin;
        private string _StatusText;

        public double ProgressBarValue
        {
            get
            {
                return (_ProgressBarValue);
            }

            set
            {
                _ProgressBarValue = value;
                this.OnPropertyChanged("ProgressBarValue");
            }
        }

        public int ProgressBarMax
        {
            get
            {
                return (_ProgressBarMax);
            }

            set
            {
                _ProgressBarMax = value;
                this.OnPropertyChanged("ProgressBarMax");
            }
        }

        public int ProgressBarMin
        {
            get
            {
                return (_ProgressBarMin);
            }

            set
            {
                _ProgressBarMin = value;
                OnPropertyChanged("ProgressBarMin");
            }
        }

        public string StatusText
        {
            get
            {
                return (_StatusText);
            }

            private set
            {
                _StatusText = value;
                OnPropertyChanged("StatusText");
            }
        }

        public LoadPluginsViewModel()
        {
            this.Created += new ViewModelEventHandler(LoadPluginsViewModel_Created);
        }

        private void LoadPluginsViewModel_Created(object sender, object eventArgs)
        {
            bw.WorkerSupportsCancellation = false;
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.LoadPluginsDone);
            bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            bw.WorkerReportsProgress = true;

            ProgressBarMin = 0;
            ProgressBarValue = 0;
            // Four is only a starting maximum; a Summary message replaces it with the count that
            // message carries.
            ProgressBarMax = 4;

            UpdateStatusStr("Initializing");
            bw.RunWorkerAsync();
        }

        private void LoadPluginsDone(object sender, RunWorkerCompletedEventArgs e)
        {
            // On failure Close is skipped, so the view stays open and shows the message.
            if (e.Error != null)
            {
                UpdateStatusStr("Loading failed: " + e.Error.Message);
                return;
            }

            UpdateStatusStr("Capturing intial data");

            this.Close(null); // must close with null so the caller knows this close came from internal. 
        }

        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The message type travels as the report's user state and the count as its percentage,
            // packed that way by appPlugins_NewMessage. For example, Summary with 7 sets the
            // maximum to 7, and each later message moves the value from 0 to 1, then to 2, and so
            // on.
            AppPlugins.MessageType messageType = (AppPlugins.MessageType)e.UserState;

            if (messageType == AppPlugins.MessageType.Summary)
            {
                ProgressBarMax = e.ProgressPercentage;
            }
            else
            {
                ProgressBarValue += 1;  
            }
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            UpdateStatusStr("Creating database");
            BrileRo.Current.InitAppInBackground();

            UpdateStatusStr("Loading product plugins");
            AppPlugins appPlugins = new AppPlugins(BrileRo.Current);

            appPlugins.NewMessage += new AppPlugins.MessageEventHandler(appPlugins_NewMessage);
            appPlugins.Load(false);
            // The handler is detached once Load returns, so later messages from this AppPlugins
            // instance no longer reach the progress bar.
            appPlugins.NewMessage -= new AppPlugins.MessageEventHandler(appPlugins_NewMessage);

            // Must wait for data patcher to complete in 15 seconds before scan
            BrileRo.Current.WaitForDataPatcher(15000);
        }

        private void appPlugins_NewMessage(AppPlugins.MessageType type, int count)
        {
            // Runs on the worker thread during Load and hands the count and type to the
            // ProgressChanged handler. This works only because WorkerReportsProgress is set to
            // true before the run starts.
            bw.ReportProgress(count, type);
        }

        private void UpdateStatusStr(string status)
        {
            this.StatusText = status;
        }
    }
}
