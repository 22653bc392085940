/*
 * Hosts the menu bar. On construction it creates the shared MenuButtonsViewModel, stores it on the
 * app as AppUi3.MenuButtons and binds to it, so MenuButton constructors that run afterwards
 * register into this instance. Each toggle button's click passes its Tag text to OnButtonClick,
 * which looks the button up by that name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

using System.IO.Compression;
using System.Windows.Ink;


using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for MenuButtons.xaml
    /// </summary>
    public partial class MenuButtons : UserControl
    {
        /***********************************************************************
        * Constructors
        ***********************************************************************/
        public MenuButtons()
        {
            InitializeComponent();
            // Without a current app no view model is created, and the click handler then does
            // nothing because DataContext stays null.
            if (null != AppUi.Current)
            {
                (AppUi.Current as AppUi3).MenuButtons = new MenuButtonsViewModel();
                this.DataContext = (AppUi.Current as AppUi3).MenuButtons;
            }
        }

        /***********************************************************************
        * Event Handlers
        ***********************************************************************/
        #region Event Handlers
        private void IconToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // The Tag text must equal a registered key, which is the AppUi.Button value's text; an
            // unknown tag finds no button and is ignored.
            if (null != this.DataContext)
            {
                (this.DataContext as MenuButtonsViewModel).OnButtonClick((sender as ToggleButton).Tag.ToString());
            }
        }

        #endregion
    }
}
