/*
 * Main window code-behind: the constructor creates its view model and sizes the window to the
 * screen, an overload sets the title through that view model, and the content-rendered handler
 * tells the app the window is ready.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            MainWindowViewModel viewModel = new MainWindowViewModel(this);

            //Set window size
            if (SystemParameters.PrimaryScreenWidth < 1024)
            {
                // Screens narrower than 1024 units get a maximized window; wider ones get 1024 by
                // 600, centred.
                WindowState = System.Windows.WindowState.Maximized;
            }
            else
            {
                Width = 1024;
                Height = 600;
            }
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        public MainWindow(string title) : this()
        {
            // Expects DataContext to hold the view model made in the parameterless constructor;
            // otherwise the cast yields null and the title assignment throws.
            MainWindowViewModel viewModel = DataContext as MainWindowViewModel;
            viewModel.Title = title;
        }

        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            // Notify apps when the window is successfully initialized.
            App.Current.OnAppWindowRendered(SymHelpDisplay);
        }
    }
}
