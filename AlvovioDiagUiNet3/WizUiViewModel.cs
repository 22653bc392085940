/*
 * Exposes the wizard's buttons, pages, current title and horizontal scroll setting for binding,
 * and forwards closing to AppUi. ButtonList and PageList are fresh copies of WizProd's lists, so
 * later changes there show only after DisplayWizButtons or DisplayWizPages runs again.
 */
using System;
using System.Collections.ObjectModel;
using Alvovio.Diag.Framework;
using System.Windows;
using System.Windows.Controls;
using Alvovio.Diag.Ui.Net3.Properties;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    /// WizUiViewModel
    /// <summary>
    /// What to display when viewing the Wiz
    /// </summary>
    public class WizUiViewModel : UserControlViewModel<WizUi>, IWizUi
    {
        internal WizProd WizProd { get; set; }

        public ObservableCollection<Alvovio.Diag.Ui.WizButton> ButtonList { get; private set; }
        public ObservableCollection<WizPageViewModel> PageList { get; private set; }

        /// <summary>
        /// Both read WizProd.CurrentPage on each get, which is why DisplayWizPage raises change
        /// notices for them.
        /// </summary>
        public string PageTitle { get { return WizProd.CurrentPage.Title; } }
        public WizPageViewModel.SdScrollBarVisibility HorizontalScrollBar { get { return WizProd.CurrentPage.HorizontalScrollBar; } }

        public WizUiViewModel(WizProd wizProd)
        {
            WizProd = wizProd;
            Closing += WizUiViewModel_Closing;
        }

        void WizUiViewModel_Closing(object sender, EventArgs eventArgs)
        {
            // Closing is passed on to AppUi unchanged.
            AppUi.Current.OnClosing(sender, eventArgs);
        }

        public void Close()
        {
        }

        public void DisplayWizButtons()
        {
            ButtonList = new ObservableCollection<Alvovio.Diag.Ui.WizButton>(WizProd.WizButtonList);
            OnPropertyChanged("ButtonList");
        }

        // DisplayWizPages
        public void DisplayWizPages()
        {
            PageList = new ObservableCollection<WizPageViewModel>(WizProd.PageList);
            OnPropertyChanged("PageList");
        }

        // DisplayWizPage
        public void DisplayWizPage(WizPageViewModel page)
        {
            // The page's control replaces whatever the page panel held, and layout runs before the
            // bindings refresh.
            Panel panel = (Control as WizUi).PagePanel;
            panel.Children.Clear();
            panel.Children.Add(page.Control as UIElement);
            panel.UpdateLayout();

            OnPropertyChanged("PageTitle");
            OnPropertyChanged("HorizontalScrollBar");
        }
    }
}
