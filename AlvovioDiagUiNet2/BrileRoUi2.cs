namespace Alvovio.Diag.Ui.Net2
{
using System;
using System.Windows.Forms;
using Alvovio.Diag.Framework.Win;

    // This class will replace the repetitive View-ViewModel for CreateMenuButtons().
    public class BrileRoUi2 : AppUi1
    {
        /// <summary>
        /// Single instance, built once by the static constructor on first use of the type.
        /// </summary>
        static readonly BrileRoUi2 _Instance;
        public new static BrileRoUi2 Current { get { return _Instance; } }

        static BrileRoUi2()
        {
            _Instance = new BrileRoUi2();
        }

        /// <summary>
        /// Private so the only instance is the one held in _Instance; it registers itself as
        /// AppUi.Current, so touching BrileRoUi2 replaces whatever AppUi.Current held before.
        /// </summary>
        BrileRoUi2()
        {
            AppUi.Current = this;
        }

        // Jumps to a specific page, optionally passing a subcommand to its button.
        public override void Navigate(string button_name, string subcommand = null)
        {
            // The subcommand is passed on only when a button was found for the name and the
            // subcommand is non-empty; otherwise only the click is raised.
            MenuButton button = MenuButtons.OnButtonClick(button_name, null);

            if (button != null && !String.IsNullOrEmpty(subcommand))
                button.OnSubCommand(this, new MenuButtonArgs(subcommand));
        }

        public override void CreateMenuButtons()
        {
            AddButton(AppUi.Button.Home);
            // Home is opened right after it is added, so the window starts on that page.
            this.MenuButtons.OnButtonClick(AppUi.Button.Home.ToString());
        }

        protected override void ShutdownApplication()
        {
            // The exit code tells the caller a reboot was requested; it must be set before
            // Application.Exit.
            if (SdRebooter.IsRebooting)
                System.Environment.ExitCode = SdRebooter.MagicExitCode;

            Application.Exit();
        }

        public void AddButton(AppUi.Button button)
        {
            // A button already present is not made again, which also stops the recursive Reports
            // calls below from adding duplicates; its reports page is refilled below.
            if (!this.MenuButtons.IsPresent(button.ToString()))
            {
                switch (button)
                {
                    case AppUi.Button.Home:
                        // With no Sdb, the normal home page is used, the same as for a writable
                        // one.
                        if (Alvovio.Diag.Framework.App.Current.Sdb == null ||
                            !Alvovio.Diag.Framework.App.Current.Sdb.IsReadOnly)
                        {
                            new HomeViewModel();
                        }
                        else
                        {
                            new HomeReadOnlyViewModel();
                            // The argument picks the report set: false for ordinary reports, true
                            // for validation reports; each button is added only when its call
                            // returns true.
                            if (LibReports.AddReportsToUi(false))
                            {
                                AddButton(AppUi.Button.Reports);
                            }
                            if (LibReports.AddReportsToUi(true))
                            {
                                AddButton(AppUi.Button.ValidationReports);
                            }
                        }
                        break;

                    case AppUi.Button.Reports:
                    case AppUi.Button.ValidationReports:
                        new TabReportViewModel(button);
                        break;

                    case AppUi.Button.SaveApp:
                        new MainAppSaveViewModel();
                        break;

                    case AppUi.Button.LoadSavePoints:
                        new LoadPointExViewModel();
                        break;

                    case AppUi.Button.SpeButton:
                        new SPEViewModel();
                        break;

                    // The buttons a tool leaves when it ends (ProductScanViewModel, WidgetToolsViewModel).
                    case AppUi.Button.Start:
                    case AppUi.Button.eToolUi:
                        // The tools, to start one again.
                        new MenuButton(new WidgetToolsViewModel(), button.ToString()
                            , "Alvovio.Diag.Ui.Net2.Images.Reports_reflective_24.png"
                            , "Alvovio.Diag.Ui.Net2.Images.Reports_reflective_24_gray.png");
                        break;

                    case AppUi.Button.Back:
                    case AppUi.Button.eMain:
                        // The home page.
                        new MenuButton(this.MenuButtons.MenuButtonList.Find(b => b.Name == AppUi.Button.Home.ToString()).ViewModel, button.ToString()
                            , "Alvovio.Diag.Ui.Net2.Images.Home_reflective_24.png"
                            , "Alvovio.Diag.Ui.Net2.Images.Home_reflective_24_gray.png");
                        break;

                    case AppUi.Button.Result:
                    case AppUi.Button.eResultsUi:
                        // The load points the tool recorded in the session, with their reputation.
                        new MenuButton(new SMRUiScanExVM(), button.ToString()
                            , "Alvovio.Diag.Ui.Net2.Images.Reports_reflective_24.png"
                            , "Alvovio.Diag.Ui.Net2.Images.Reports_reflective_24_gray.png");
                        break;
                }
            }
            else if (button == AppUi.Button.Reports || button == AppUi.Button.ValidationReports)
            {
                // A later scan: the page an earlier scan made is emptied and refilled from SdRptTbl.
                TabReportViewModel page = this.MenuButtons.MenuButtonList.Find(b => b.Name == button.ToString()).ViewModel as TabReportViewModel;
                page.TabControl.Controls.Clear();
                page.TabReportViewModel_Created();
            }
        }
        
    }
}
