/*
 * Backs the tools widget, which hands it the ScanStatus control when its data context changes.
 * When loaded with a reboot state of eOptional, it runs the widget's restart link so the user is
 * asked at once. DisplayTool, called from the widget's links, shows a tool and turns its result
 * into menu buttons or a shutdown.
 */
using Alvovio.Diag.Framework;
using static Alvovio.Diag.Framework.Language;
using FinalResultType = Alvovio.Diag.Ui.GlobalSmr.FinalResultType;

#region HighlanderChange
namespace Alvovio.Diag.Ui.Net2
{
    [Localize]
    internal class WidgetToolsViewModel: UserControlViewModel<WidgetTools>
    {
        internal ScanStatus ScanStatus
        {
            get;
            set;
        }

        internal WidgetToolsViewModel()
        {
            // Both constructors hook Loaded, so the restart check runs however the model is built.
            Loaded += new ViewModelEventHandler(WidgetToolsViewModel_Loaded);
        }

        internal WidgetToolsViewModel(WidgetTools widgetTools) : base(widgetTools)
        {
            Loaded += new ViewModelEventHandler(WidgetToolsViewModel_Loaded);
        }




        void WidgetToolsViewModel_Loaded(object sender, object eventArgs)
        {
            
            // ClickLink shows a Yes/No prompt, and only Yes enables the re-run restart and shuts
            // down.
            if ( AppUi.Current.RebootState == AppUi.RebootType.eOptional)
            {

                (Control as WidgetTools).ClickLink((int)eWidgetLinks.eReboot);
            }
     
        }

        internal static void DisplayTool(ToolModel toolModel)
        {
            FinalResultType ret1 = toolModel.Display();
            switch (ret1)
            {                  
                case FinalResultType.eManual:
                case FinalResultType.eFailed:

                    BrileRoUi2.Current.AddButton(AppUi.Button.eToolUi);
                    BrileRoUi2.Current.AddButton(AppUi.Button.eMain);
                    // A failed run also clicks Main through the menu with null arguments, while a
                    // manual result only adds the buttons.
                    if (ret1 == FinalResultType.eFailed) BrileRoUi2.Current.MenuButtons.OnButtonClick(AppUi.Button.eMain.ToString(), null);
                    break;
                case FinalResultType.eContinue:

                    BrileRoUi2.Current.AddButton(AppUi.Button.eResultsUi);
                    BrileRoUi2.Current.AddButton(AppUi.Button.eMain);
                    break;
                // Both restart results shut the app down the same way, and any other result adds
                // no buttons.
                case FinalResultType.eRestart:
                    AppUi.Current.Shutdown();
                    break;
                case FinalResultType.eManualRestart:
                    AppUi.Current.Shutdown();
                    break;
            }
        }
    }
}
#endregion HighlanderChange
