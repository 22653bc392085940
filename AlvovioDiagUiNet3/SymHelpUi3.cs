/*
 * Provides the single application UI object for this front end and builds its menu buttons. A
 * static constructor creates the one instance, and that instance's constructor stores it as
 * AppUi.Current, so it exists as soon as the type is touched. AddButton turns a button kind into
 * the view model for its page and skips names that are already present. Some kinds redirect to
 * another kind, and a read-only database gets a read-only home page plus only the result pages
 * that have data. CreateMenuButtons starts this from HOME only when Sdb.FileNameInTemp is set.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    public class SymHelpUi3 : AppUi3
    {
        public const string ImageFolder = @"/AlvovioDiagUiNet3;component/Images/";

        static readonly SymHelpUi3 _Instance;
        /// <summary>
        /// Hides the base Current so callers get the derived type; the constructor also stores this
        /// instance as AppUi.Current.
        /// </summary>
        public static new SymHelpUi3 Current
        {
            get
            {
                return _Instance;
            }
        }

        static SymHelpUi3()
        {
            _Instance = new SymHelpUi3();
        }

        internal SymHelpUi3()
        {
            AppUi.Current = this;
        }

        internal void Create()
        {
            SqlWhere sql = new SqlWhere();
        }

        /// <summary>
        /// Jumps to the page of a menu button; the sub-command goes to the button only when it was
        /// found and the sub-command is not empty.
        /// </summary>
        public override void Navigate(string button_name, string subcommand = null)
        {
            MenuButton button = MenuButtons.OnButtonClick(button_name);

            if (button != null && !string.IsNullOrEmpty(subcommand))
            {
                button.OnSubCommand(this, new MenuButtonArgs(subcommand));
            }
        }

        protected override void ShutdownApplication()
        {
            System.Windows.Application.Current.Shutdown();
        }

        public override void CreateMenuButtons()
        {
            if (App.Current.Sdb.FileNameInTemp != null)
            {
                AddButton(AppUi.Button.HOME);
                // Clicks HOME right after adding it, so the home page is the one shown.
                Current.MenuButtons.OnButtonClick(AppUi.Button.HOME.ToString());
            }
        }

        internal void AddButton(AppUi.Button button)
        {
            // Presence is checked by the button's name, so each kind is added at most once, and
            // the redirecting cases can call back in without adding a button twice.
            if (!Current.MenuButtons.IsPresent(button.ToString()))
            {
                switch (button)
                {
                    case AppUi.Button.HOME:
                        if (App.Current.Sdb != null && App.Current.Sdb.IsReadOnly)
                        {
                            AddReadOnlyButtonsToUi();
                        }
                        else
                        {
                            // The new view model is not kept here, so anything it does to register
                            // itself happens in its constructor.
                            new HomeViewModel();
                        }
                        break;

                    case AppUi.Button.REPORT_RESULTS:
                        new TabReportViewModel(TabReportViewModel.TabType.Report);
                        break;

                    case AppUi.Button.REPROT_ERRORS:
                        new TabReportViewModel(TabReportViewModel.TabType.BestPractice);
                        break;

                    case AppUi.Button.SAVE:
                        new SaveViewModel();
                        break;

                    // The File menu's Save Report and the end of a scan lead to the save page,
                    // which registers itself as the Save button.
                    case AppUi.Button.Export:
                    case AppUi.Button.Feedback:
                        AddButton(AppUi.Button.SAVE);
                        break;

                    // Power Eraser's results, once applied, are shown by its results page.
                    case AppUi.Button.Repair:
                        AddButton(AppUi.Button.SPE_RESULTS);
                        break;

                    case AppUi.Button.INFORMATION:
                        new InformationViewModel();
                        break;

                    case AppUi.Button.LPA_RESULTS:
                        new LoadPointExViewModel();
                        break;

                    case AppUi.Button.SPE_RESULTS:
                        new SPEViewModel();
                        break;
                }
            }
        }



        internal void AddReadOnlyButtonsToUi()
        {
            new HomeReadOnlyViewModel();
            // The false call backs REPORT_RESULTS and the true call backs REPROT_ERRORS; each
            // button appears only when its call returns true.
            if (LibReports.AddReportsToUi(false))
            {
                Current.AddButton(AppUi.Button.REPORT_RESULTS);
            }

            if (LibReports.AddReportsToUi(true))
            {
                Current.AddButton(AppUi.Button.REPROT_ERRORS);
            }

            Os.LpaStatus lpastatus = new Os.LpaStatus();
            if (lpastatus.Status != Os.LpaStatus.StatusType.STATUS_NONE)
            {
                Current.AddButton(AppUi.Button.LPA_RESULTS);
            }

            Os.SpeStatus spestatus = new Os.SpeStatus();
            if (spestatus.IsReportSaved)
            {
                Current.AddButton(AppUi.Button.SPE_RESULTS);
            }

            // INFORMATION is added in every read-only case, whatever else was found.
            Current.AddButton(AppUi.Button.INFORMATION);
        }

        public override void CreateWizardUi()
        {
            // Keeps the wizard's view model as SymHelpViewModel; the cast yields null if it is not
            // a ViewModel.
            WizProd wizprod = new WizProd();
            SymHelpViewModel = wizprod.WizViewModel as ViewModel;
        }
    }
}
