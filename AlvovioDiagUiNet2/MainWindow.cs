using System;
using System.ComponentModel;
using System.Windows.Forms;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The main window: a menu and the panel the view model fills (plugin loading first, then
    /// the main view).
    /// </summary>
    public partial class MainWindow : SdForm
    {
        public MainWindow()
        {
            InitializeComponent();

            if (App.Current != null)
            {
                Text = App.Current.TitleWithMajorVersion;
            }
            DataContextChanged += new DataContextChangedEventHandler(MainWindow_DataContextChanged);
        }

        MainWindowViewModel ViewModel
        {
            get { return DataContext as MainWindowViewModel; }
        }

        void MainWindow_DataContextChanged(object sender)
        {
            if (ViewModel != null)
            {
                ViewModel.SymHelpPanel = SymHelpPanel;
            }
        }

        void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        void feedbackToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ViewModel.SendFeedBack();
        }

        void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ViewModel.About();
        }

        /// <summary>
        /// Before the window goes, the user is asked once whether the tool helped; the views are
        /// then told the main window closes.
        /// </summary>
        void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (ViewModel != null && !ViewModel.WasHelpfulDisplayed)
            {
                ViewModel.WasToolUseful();
            }
            if (AppUi.Current != null)
            {
                AppUi.Current.OnClosing(this, e);
            }
        }
    }
}
