using System.Windows;
namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
        }
    }
}
