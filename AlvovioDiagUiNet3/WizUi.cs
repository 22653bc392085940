using System.Windows;
using System.Windows.Controls;
using Alvovio.Diag.Ui.Net3.Properties;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    // WizUi
    //
    // This control drives the wiz. It has a stack style panel where a set of buttons are created.
    // By using a stack panel, the button will be created in the order they were defined. It also
    // provide a nice graceful blending of the buttons. The page panel holds the currently displaying page.
    // The page panel is set to a dock panel to force the last item added to the bottom to fill the area.
    // It will set all items in the page, including a scroll bar.
    public partial class WizUi : System.Windows.Controls.UserControl
    {
        // WizUi
        public WizUi()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Tag is bound to the item in WizUi.xaml. Here WizButton means this namespace's
            // subclass, so base-class buttons are ignored.
            WizButton wizButton = (sender as Button).Tag as WizButton;
            if (wizButton != null)
                wizButton.ButtonClick();
        }
    }
}
