/*
 * Tools widget: it lists the available tools, opens one when its text is clicked, and then changes
 * the menu buttons according to the tool's result. The view model builds the list on Created, with
 * SPEToolModel first. On Loaded, it opens that first tool at once if the app's reboot state is
 * Manual. DisplayTool waits for the tool's dialog and acts on its final result.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alvovio.Diag.Ui;


namespace Alvovio.Diag.Ui.Net3
{
	/// <summary>
	/// Interaction logic for  WidgetTools.xaml
	/// </summary>
	public partial class WidgetTools : System.Windows.Controls.UserControl
	{
		public WidgetTools()
		{
			InitializeComponent();
            new WidgetToolsViewModel(this);
		}

        /// <summary>
        /// The clicked TextBlock's Tag must hold the ToolModel it stands for.
        /// </summary>
        private void ToolClick(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as WidgetToolsViewModel).DisplayTool((ToolModel)(sender as TextBlock).Tag);
        }
    }

    /// <summary>
    /// Class to define args of the widget tools events.
    /// </summary>
    class WidgetToolsEvents : ToolEventArgs
    {
        /// <summary>
        /// SpeBootLog is the only command defined.
        /// </summary>
        public WidgetToolsEvents.Commands Command { get; set; }

        internal WidgetToolsEvents(WidgetToolsEvents.Commands command)
        {
            Command = command;
        }

        internal enum Commands
        {
            SpeBootLog
        }
    };

    class WidgetToolsViewModel : UserControlViewModel<WidgetTools>
    {
        //Allows you to list all the tools to be displayed in ToolsWidget.
        public ObservableCollection<ToolModel> ToolList { get; private set; }


        public WidgetToolsViewModel(WidgetTools widgetTools)
            : base(widgetTools)
        {
            this.Created += this.WidgetToolsViewModel_Created;
            this.Loaded += this.WidgetToolsViewModel_Loaded;

        }

        private void WidgetToolsViewModel_Created(object sender, object eventArgs)
        {
            // The list is made on Created rather than in the constructor, so it stays null until
            // that event fires; Loaded indexes into it.
            ToolList = new ObservableCollection<ToolModel>();
            ToolList.Add(new SPEToolModel());
            ToolList.Add(new ToolModel("Load Point Analysis", typeof(LPAUiViewModel)));
            // Raised because ToolList is replaced with a new collection, and the property itself
            // sends no notification.
            OnPropertyChanged("ToolList");
        }

        private void WidgetToolsViewModel_Loaded(object sender, object eventArgs)
        {

            if (AppUi.Current.RebootState == AppUi.RebootType.Manual)
            {
                // Index 0 is the SPEToolModel added first in WidgetToolsViewModel_Created.
                DisplayTool(ToolList[0]);
            }
        }

        internal void DisplayTool(ToolModel toolModel)
        {
            // Display returns only after the tool's ShowDialog call returns.
            GlobalSmr.FinalResultType finalresult = toolModel.Display();
            switch (finalresult)
            {
                // Both scan results add the Repair and Save buttons and refresh the menu; a clean
                // result also clicks the Save button at once.
                case GlobalSmr.FinalResultType.ComputerCleanBeforeScan:
                case GlobalSmr.FinalResultType.DetectionsFoundAfterScan:
                    SymHelpUi3.Current.AddButton(AppUi.Button.Repair);
                    SymHelpUi3.Current.AddButton(AppUi.Button.Save);
                    SymHelpUi3.Current.OnMenuButtonRefresh();
                    if (finalresult == GlobalSmr.FinalResultType.ComputerCleanBeforeScan)
                        SymHelpUi3.Current.MenuButtons.OnButtonClick(AppUi.Button.Save.ToString());
                    break;
                // An abort offers Home and Save instead of Repair.
                case GlobalSmr.FinalResultType.AbortedByUser:
                    SymHelpUi3.Current.AddButton(AppUi.Button.Home);
                    SymHelpUi3.Current.AddButton(AppUi.Button.Save);
                    SymHelpUi3.Current.OnMenuButtonRefresh();
                    break;
                // Both restart results shut the app down through AppUi.Current.Shutdown; any other
                // result changes nothing.
                case GlobalSmr.FinalResultType.RestartRequired:
                    Alvovio.Diag.Ui.AppUi.Current.Shutdown();
                    break;
                case GlobalSmr.FinalResultType.RestartAndScanRequired:
                    Alvovio.Diag.Ui.AppUi.Current.Shutdown();
                    break;
                default:
                    break;
            }
        }        
    }
}
