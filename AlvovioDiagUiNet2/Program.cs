/*
 * Starts the WinForms diagnostic tool. If DLL verification fails, it shows a message and stops.
 * Otherwise it sets up COM security, visual styles and singletons, registers the reboot cleanup,
 * initializes startup state and detects installed products. The run mode read from the command
 * line then picks one path: the main window, the product wizard, a silent collection and save,
 * file or event-log extraction, a debug-logging command, or reopening the Sdb. After that path
 * returns, shutdown events fire and the user database and private temp directory are disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using Alvovio.Diag.Framework;
using Alvovio.Help;
using Alvovio.Help.Globals;
using Alvovio.Help.Pings;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;
using Alvovio.Help.UI;

namespace Alvovio.Diag.Ui.Net2
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The first element is the executable path.
            string[] args = Environment.GetCommandLineArgs();

            try
            {
                Alvovio.Help.DllVerify.VerifyAll();
            }
            catch (DllVerifyException ex)
            {
                SdMessageBox.Show(ex.GetAlertString(), "Alvovio Diagnostic Tool");
                return;
            }

            SdCom.InitializeSecurity();

            CmdLine cmdLine = new CmdLine(args);
	        Application.EnableVisualStyles();
	        Application.SetCompatibleTextRenderingDefault(false);

            // The string is not used; the line only forces SymHelp.Current to be evaluated before
            // startup continues.
            BrileRoUi2.Current.CreateSingleton();
            String ignore = SymHelp.Current.ToString();

            // Add App Specific SdFactory Registrations
            //
            SdFactory.Register<IPostRebootCleanup, WindowsRebootCleanup>();

            StartupSymHelp startupSymHelp = new StartupSymHelp(cmdLine);

            startupSymHelp.Initialize(new UiProperties("Alvovio Diagnostic Tool", cmdLine, UiDotNet.NET_2_0));

            startupSymHelp.DetectInstalledProducts();

	        switch (startupSymHelp.RunMode)
	        {

		        // Run modes that are not listed fall through to here. BeginInitialDataCollection
		        // starts collection, and Application.Run blocks until the main window closes.
		        case RunMode.Default:
		        default:
			        startupSymHelp.BeginInitialDataCollection();
			        Application.Run(new MainWindowViewModel(startupSymHelp).Control as Form);
			        break;

		        // The product wizard takes the place of the main window, as in the WPF start.
		        case RunMode.Wizard:
			        // The product list the wizard's pages show, filled as the main window fills it.
			        (AppUi.Current as AppUi1).FillProductList();
			        Application.Run(WizProd.Create());
			        break;

		        case RunMode.Silent:
			        // Only when UserSdb.Current reports that it is present does the tool collect
			        // and save silently. Otherwise it shows a translated error and goes on to
			        // cleanup.
			        startupSymHelp.DoInitialDataCollection(null);
			        if (UserSdb.Current.IsPresent)
			        {
				        SymHelp.Current.CollectDataSilent();
				        App.Current.SilentSave();
			        }
			        else
			        {
				        SdMessageBox.Show(LtStringEx.Translate("UnableToCreateDb_LT", null, (DbLang)null),
                            UiNames.ThisApp, MessageBoxButtons.OK, MessageBoxIcon.Error);
			        }
			        break;

		        // A report that cannot be extracted from ends the run with the reason.
		        case RunMode.ExtractFiles:
			        // Only IOException is caught and shown here; any other exception leaves Main
			        // before the cleanup below runs.
			        try
			        {
				        SymHelp.Current.ExtractFiles();
			        }
			        catch (System.IO.IOException ex)
			        {
				        SdMessageBox.Show(ex.Message, UiNames.ThisApp, MessageBoxButtons.OK, MessageBoxIcon.Error);
			        }
			        break;

		        case RunMode.ExtractEvtLogs:
			        try
			        {
				        SymHelp.Current.ExtractEvtLogs();
			        }
			        catch (System.IO.IOException ex)
			        {
				        SdMessageBox.Show(ex.Message, UiNames.ThisApp, MessageBoxButtons.OK, MessageBoxIcon.Error);
			        }
			        break;

		        case RunMode.DebugCommand:
			        DoDebugCommand();
			        break;
				
		        // Both reopen modes take the same startup call and main window.
		        case RunMode.ReopenSdb:
		        case RunMode.ReopenSdbReadOnly:
			        startupSymHelp.BeginReOpenSdb();
			        Application.Run(new MainWindowViewModel(startupSymHelp).Control as Form);
			        break;
	        }

	        // Runs after the chosen mode finishes. UserSdb.Current is null-checked before it is
	        // disposed.
	        CommonEvents.DoDuringAppShutdown();

	        // Cleanup		
	        if (UserSdb.Current != null)
		        UserSdb.Current.Dispose();

	        if (SymHelpProperties.Current.PrivateTempDir != null)
		        SymHelpProperties.Current.PrivateTempDir.Dispose();

        }

        /// <summary>
        /// Registered through SdFactory as the IPostRebootCleanup implementation, and passes the
        /// work to SdRebooter.
        /// </summary>
        class WindowsRebootCleanup : IPostRebootCleanup 
        {
            public void PostRebootCleanup()
            {
                SdRebooter.ExecutePostRebootTasks();
            }
        }

        /// <summary>
        /// For each plugin with debug logging, Debug_DisableAll turns debug off and commits.
        /// Otherwise Debug_EnableDefault resets the plugin to default debug and commits, so
        /// DisableAll wins when both options are given. A failure in one plugin is reported and the
        /// loop moves on.
        /// </summary>
        private static void DoDebugCommand()
        {
            bool bdisable_debug = SymHelpProperties.Current.InstanceCmdLine.IsCmdLineOption(CmdLineOption.Debug_DisableAll);
            bool bdefault_debug = SymHelpProperties.Current.InstanceCmdLine.IsCmdLineOption(CmdLineOption.Debug_EnableDefault);

            var names = new List<string>();
            foreach (IProductPlugin plugin in SyvenorProducts.Current.Plugins.Values)
            {
                try
                {
                    if (plugin.HasDebugLogging)
                    {
                        names.Add(plugin.ShortName);
                        var settings = plugin.CurrentDebugSettings;
                        if (settings != null)
                        {
                            if (bdisable_debug)
                            {
                                settings.DisableDebug();
                                settings.Commit(false);
                            }
                            else if (bdefault_debug)
                            {
                                settings.DisableDebug();
                                settings.EnableDefaultDebug();
                                settings.Commit(false);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.ReportToAlvovio();
                }
            }

            // Reports LogLevelDefault only when the enable-default option was set, and LogLevelOff
            // otherwise, including when neither option or both were given.
            UiActivityType uiActivity = bdefault_debug ? UiActivityType.LogLevelDefault : UiActivityType.LogLevelOff;
            var uiAction = new UiAction { Activity = uiActivity, Mode = UiModeType.Silent };
            new JsonPing<UiAction>(uiAction).Send();
        }
        static void InitDone()
        {
        }
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            e.Exception.ReportToAlvovio("The exception information has been sent to Alvovio:", "UnhandledThreadException");
        }


    }
}
