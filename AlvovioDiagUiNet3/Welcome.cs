using System.Windows.Controls;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui.Net3.Properties;
using System.Windows;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for Welcome.xaml
    /// </summary>
    public partial class Welcome : UserControl
    {
        /// <summary>
        /// The view greets the user and shows the installed product count; the page title comes
        /// from WelcomeViewModel.Title.
        /// </summary>
        public Welcome()
        {
            this.InitializeComponent();
        }
    }
}
