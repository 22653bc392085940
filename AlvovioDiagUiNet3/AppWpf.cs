/*
 * Starts the diagnostic UI application, reports unhandled exceptions and decides what happens at
 * exit. With a UI, control passes from AppStartup to the window-rendered event, which shows a
 * plugin-loading view. When that view closes, the main UI is built, the product list is configured
 * and empty flow documents are updated. On exit, it either sends command timing statistics and
 * cleans up reboot state, or, when a reboot is pending, may set a special exit code.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Ui.Net3.Properties;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for Application.xaml
    /// </summary>
    public partial class AppWpf : System.Windows.Application
    {
        /// <summary>
        /// Returned as the exit code when a reboot is pending and the process runs from a
        /// self-extractor directory; see OnExit.
        /// </summary>
        const int RebootRequiredExitCode = 0x012EB007;

        public AppWpf()
        {
            // Subscribed in the constructor so that code run later, including startup, is covered.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object and need not be an Exception, so the else branch
            // falls back to the object's own ToString.
            var exception = e.ExceptionObject as Exception;
            if (exception != null)
            {
                new UnCaughtException(exception.ToString(), "UnhandledException");
                System.Windows.Forms.MessageBox.Show("The exception information has been sent to Alvovio:" + Environment.NewLine + exception.ToString());
            }
            else
            {
                new UnCaughtException(e.ExceptionObject.ToString(), "UnhandledException");
                System.Windows.Forms.MessageBox.Show("The exception information has been sent to Alvovio:" + Environment.NewLine + e.ExceptionObject.ToString());
            }
        }

        #region Start-up

        void AppStartup(object sender, StartupEventArgs e)
        {
            SymHelpUi3.Current.Create();
            BrileRo.Current.InitApp(DisplayUiElement, InitMenu, e.Args);

            if (BrileRo.Current.IsUiDisplayed())
            {
                // Subscribed before the window is created and shown, so the rendered notification
                // that starts plugin loading is not missed.
                BrileRo.Current.AppWindowRendered += new Framework.App.AppWindowRenderedEventHandler(Current_AppWindowRendered);
                MainWindow = new MainWindow(BrileRo.Current.TitleWithMajorVersion);
                try
                {
                    MainWindow.Show();
                }
                catch (Exception ex)
                { 
                    System.Windows.MessageBox.Show("Shutting down due to an error opening the UI: " + ex.Message);
                    Shutdown();
                }
            }
            else
            {
                // Without a UI, a RunSilent instance is constructed and the application shuts down
                // right after; the instance is not kept.
                RunSilent runSilent = new RunSilent();
                Shutdown();
            }
        }

        // Called from FrameWork/Ui when elements need to be displayed
        void DisplayUiElement(object uiHostElement, object displayElement)
        {
            // The host must be a Panel. Its children are replaced so only the new element shows,
            // and UpdateLayout forces a layout pass at once.
            Panel grid = uiHostElement as Panel;
            grid.Children.Clear();
            grid.Children.Add(displayElement as UIElement);
            grid.UpdateLayout();
        }

        // Once the application is rendered is when we can call some init functions etc
        // that require a visible UI
        void Current_AppWindowRendered()
        {
            _LoadPluginsViewModel = new LoadPluginsViewModel();
            _LoadPluginsViewModel.Closed += loadPluginsViewModel_Closed;

            BrileRo.Current.DisplayElement = _LoadPluginsViewModel.Control;
        }

        void loadPluginsViewModel_Closed(object sender, object eventArgs)
        {
            // The main UI is created first because ConfigureInitalProductList reads its
            // ProductList; the handler is then detached so a later Closed does nothing here.
            SymHelpUi3.Current.CreateMainUi();
            ConfigureInitalProductList();
            _LoadPluginsViewModel.Closed -= loadPluginsViewModel_Closed;

            using (var sdb = BrileRo.Current.Sdb.OpenDb())
            {
                // After plugins are created, update the "empty" fixflow docs
                Framework.FlowDoc3.UpdateEmptyDocs(sdb);
            }
        }

        // ConfigureInitalProductList
        //
        // Ignore non-installed products - they should be disabled
        void ConfigureInitalProductList()
        {
            // isFirst ends true when any product is installed. Example: A installed and B not
            // leaves A enabled and checked and B untouched; if neither is installed, both are
            // enabled and neither is checked.
            bool isFirst = false;

            // Check and enable products that are installed
            foreach (var product in SymHelpUi3.Current.ProductList)
            {
                if (product.Status == SdProdTbl.ProductStatus.Installed)
                {
                    isFirst = true;
                    product.IsEnabled = true;
                    product.IsChecked = true;
                }
            }

            // If none of the products are installed, enable all
            if (!isFirst)
            {
                foreach (var product in SymHelpUi3.Current.ProductList)
                {
                    product.IsEnabled = true;
                }
            }
        }
        #endregion

        void InitMenu()
        {
            SymHelpUi3.Current.MenuApp.AddMenu(new FileMenu());
            SymHelpUi3.Current.MenuApp.AddMenu(new LangMenu());
            SymHelpUi3.Current.MenuApp.AddMenu(new HelpMenu());
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // While rebooting, statistics and cleanup are skipped and only the exit code may
            // change.
            if (!SdRebooter.IsRebooting)
            {
                // Statistics are sent only when the database has no original file name but does
                // have a temporary copy.
                if (String.IsNullOrEmpty(App.Current.Sdb.FileNameOriginal))
                {
                    if (!String.IsNullOrEmpty(App.Current.Sdb.FileNameInTemp))
                    {
                        TopCmds topCmds = new TopCmds();

                        using (var sdb = App.Current.Sdb.OpenDb())
                        {
                            try
                            {
                                // strftime('%s') turns timestamps into Unix seconds, so a command
                                // from 10:00:00 to 10:00:45 counts 45; the sum covers every row
                                // and the next query takes the ten longest.
                                topCmds.TotalSecs = Sql.ExecuteScalar<Int64>(sdb, "SELECT SUM((strftime('%s',EndTime_LTH) - strftime('%s',StartTime_LTH))) from sdcmdtbl");
                                var dt = Sql.ExecuteRows(sdb, "SELECT (strftime('%s',EndTime_LTH) - strftime('%s',StartTime_LTH)) as Secs, source_lth from sdcmdtbl order by Secs desc limit 10");
                                foreach (System.Data.DataRow r in dt.Rows)
                                {
                                    // Each assignment adds another Secs_CmdName parameter, one per
                                    // returned row, holding the seconds and source joined by a
                                    // space.
                                    topCmds.SecsCmdName = String.Format("{0} {1}", r.ItemArray[0], r.ItemArray[1]);
                                }
                            }
                            catch (Exception) { }
                        }
                        // Query errors are swallowed above, so the ping still goes out with
                        // whatever parameters were added.
                        topCmds.Send();
                    }
                }

                SdRebooter.CleanUp();
            }
            else
            {
                // Let SelfExtractor know there is a reboot
                if (IsLaunchedBySelfExtractor())
                    e.ApplicationExitCode = RebootRequiredExitCode;
            }
            base.OnExit(e);
        }

        bool IsLaunchedBySelfExtractor()
        {
            if (SdRebooter.HasRebooted)
                return false;

            string path = App.Current.ExecutionDir.ToLowerInvariant();
            // The lowercased execution directory must end in "stsfx" plus four hex digits, so a
            // directory ending "STSFX00AF" matches and one with anything after those digits does
            // not.
            return Regex.IsMatch(path, @"stsfx[0-9a-f]{4}$");
        }

        LoadPluginsViewModel _LoadPluginsViewModel;
    }
}
