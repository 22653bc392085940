using System;
using System.Windows.Forms;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The main view: the menu buttons on top, the products on the left (the edge beside them
    /// folds them away) and the page of the selected button on the right.
    /// </summary>
    public partial class MainAppWindow : SdUserControl
    {
        public MainAppWindow()
        {
            InitializeComponent();
            DataContextChanged += new DataContextChangedEventHandler(MainAppWindow_DataContextChanged);
        }

        MainAppWindowViewModel ViewModel
        {
            get { return DataContext as MainAppWindowViewModel; }
        }

        void MainAppWindow_DataContextChanged(object sender)
        {
            if (ViewModel != null)
            {
                ViewModel.SplitContainer = SplitContainer;
                ViewModel.ProductEdge = ProductEdge;
                ViewModel.ProductEdgeLabel = ProductEdgeLabel;
            }
        }

        /// <summary>
        /// Once shown, the page area becomes the app's host of pages and the UI is told the main
        /// view is there, so it adds its menu buttons.
        /// </summary>
        void MainAppWindow_Load(object sender, EventArgs e)
        {
            ViewModel.Init();
            App.Current.OnAppWindowRendered(SplitContainer.Panel2);
            (AppUi.Current as AppUi1).OnLoaded(this);
        }

        void ProductEdge_Click(object sender, EventArgs e)
        {
            ViewModel.ToolStrip_Click();
        }
    }
}
