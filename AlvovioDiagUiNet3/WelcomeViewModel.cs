/*
 * First wizard page: it shows the installed product count, keeps Next disabled when no product is
 * installed, and starts Welcome-category scans when the user moves on. In the reboot-problem state
 * it may start a toast executable and advances without waiting for the user.
 */
using System;
using Alvovio.Diag.Framework;
using System.Diagnostics;
using System.IO;
using Alvovio.Diag.Ui.Net3.Properties;
using System.Windows;
using Alvovio.Diag.Tables;
using Process = System.Diagnostics.Process;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    // WelcomeViewModel
    class WelcomeViewModel : WizPageViewModel<Welcome>
    {
        override public bool IsBackEnabled { get { return false; } }
        override public string DisplayName { get { return "Welcome"; } }
        override public string Title { get { return "Welcome to Alvovio Help"; } }
        override public SdScrollBarVisibility HorizontalScrollBar { get { return SdScrollBarVisibility.Hide; } }
        public int ProductCount { get { return AppUi.Current.InstalledProductList.Count; } }

        override public bool IsNextEnabled { get { return _IsNextEnabled; } }
        bool _IsNextEnabled = true;

        override public bool IsNextPageOk
        {
            get
            {
                // Each read asks AppUi to run Welcome-category product scans on the products
                // thread, then allows the move.
                UiProductScans parms = new UiProductScans();
                parms.AddToChecked(SdProdScanTbl.CategoryType.Welcome);
                AppUi.Current.OnDisplayUiExt(AppUi.DotNet.ProductsOnThread, parms);

                return true;
            }
        }


        internal WelcomeViewModel()
        {
            Loaded += new ViewModelEventHandler(WelcomeViewModel_Loaded);
            // With no installed products, Next stays disabled.
            if (ProductCount == 0)
                _IsNextEnabled = false;
        }

        void WelcomeViewModel_Loaded(object sender, object eventArgs)
        {
            if (AppUi.Current.RebootState == AppUi.RebootType.RebootProblem)
            {
                if (App.Current.Architecture == SdOs.OsArchitecture.x64)
                {
                    // Only reached on x64, so the x64 file is the one launched.
                    string toastFile = (App.Current.Architecture == SdOs.OsArchitecture.x64) ? "ToastUi45x64.exe" : "ToastUi45x86.exe";
                    LaunchToastUi(toastFile);
                }
                Wiz.NextButton();
            }
        }

        void LaunchToastUi(string file)
        {
            try
            {
                string fullFile = Path.Combine(App.Current.ExecutionDir, file);
                // The helper receives this process's full command line as arguments; the wait is
                // capped at 1000 ms, and any failure to start or wait is ignored.
                Process p = Process.Start(new ProcessStartInfo(fullFile)
                {
                    Arguments = Environment.CommandLine,
                    WorkingDirectory = Directory.GetCurrentDirectory()
                });

                try { p.WaitForExit(1000); }
                catch (Exception) { }
            }
            catch (Exception)
            {
            }
        }
    }
}
