/*
 * Builds the product wizard: it assigns its UI view model, adds Cancel, Next and Back buttons,
 * then adds the Welcome, Select Product, Collect Data and Save Data pages in that order and shows
 * the first.
 */
using System.Windows;
using System.Windows.Controls;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui.Net3.Properties;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    public class WizProd : Wiz
    {
        internal WizProd()
            : base()
        {
            // Assigned first, before the steps below display buttons and pages.
            WizViewModel = new WizUiViewModel(this);
            CreateButtons();
            CreatePages();
        }

        void CreateButtons()
        {
            WizButton bc;

            bc = new WizButton(WizButton.ButtonType.Cancel, CancelButton);
            // Cancel gets a wider right margin than the default of 2.
            bc.Margin = new Thickness(4, 0, 10, 0);
            WizButtonList.Add(bc);

            WizButtonList.Add(new WizButton(WizButton.ButtonType.Next, NextButton));
            WizButtonList.Add(new WizButton(WizButton.ButtonType.Back, BackButton));

            WizUi.DisplayWizButtons();
        }

        void CreatePages()
        {
            AddPage(new WelcomeViewModel());
            AddPage(new SelectProductViewModel());
            AddPage(new CollectDataViewModel());
            AddPage(new SaveDataViewModel());

            DisplayFirstPage();
        }

        override protected void ShutAppDown()
        {
            // Closing the wizard ends the whole WPF application.
            System.Windows.Application.Current.Shutdown();
        }
    }
}
