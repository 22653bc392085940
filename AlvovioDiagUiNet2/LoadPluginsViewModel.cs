using System;
using Alvovio.Diag.Framework;
using Alvovio.Help;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The page shown while the session starts: it follows the progress of the start-up's
    /// initial data collection and, when that has ended, tells the UI (AppUi1.OnLoaded) that the
    /// plugins are loaded so the main view is built.
    /// </summary>
    internal class LoadPluginsViewModel : UserControlViewModel<LoadPlugins>
    {
        readonly StartupSymHelp _StartupSymHelp;
        bool _IsDone;

        internal LoadPluginsViewModel(StartupSymHelp startupSymHelp)
        {
            _StartupSymHelp = startupSymHelp;
            Created += new ViewModelEventHandler(LoadPluginsViewModel_Created);
        }

        void LoadPluginsViewModel_Created(object sender, object eventArgs)
        {
            Control.StatusLabel.Text = "Capturing initial data";
            _StartupSymHelp.Progress += new AppPlugins.MessageEventHandler(StartupSymHelp_Progress);
            _StartupSymHelp.InitialDataCollectionDone += new EventHandler(StartupSymHelp_InitialDataCollectionDone);

            // The collection may have ended before this page was shown.
            if (_StartupSymHelp.IsInitialDataCollectionDone)
            {
                Done();
            }
        }

        void StartupSymHelp_Progress(AppPlugins.MessageType type, int count)
        {
            if (type == AppPlugins.MessageType.Total)
            {
                Control.ProgressBar.Maximum = Math.Max(count, 1);
                Control.ProgressBar.Value = 0;
            }
            else
            {
                Control.ProgressBar.Value = Math.Min(count, Control.ProgressBar.Maximum);
            }
        }

        void StartupSymHelp_InitialDataCollectionDone(object sender, EventArgs e)
        {
            Done();
        }

        /// <summary>
        /// Runs once: the page lets go of the start-up and the UI builds the main view.
        /// </summary>
        void Done()
        {
            if (_IsDone)
            {
                return;
            }
            _IsDone = true;

            _StartupSymHelp.Progress -= new AppPlugins.MessageEventHandler(StartupSymHelp_Progress);
            _StartupSymHelp.InitialDataCollectionDone -= new EventHandler(StartupSymHelp_InitialDataCollectionDone);
            Control.ProgressBar.Value = Control.ProgressBar.Maximum;

            (AppUi.Current as AppUi1).OnLoaded(this);
        }
    }
}
