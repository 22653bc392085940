using System;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The product wizard of this front end, shown by a view model of type T (its window): the
    /// Back, Next and Cancel buttons and the pages welcome, products and save.
    /// </summary>
    public class Wiz<T> : Alvovio.Diag.Ui.Wiz where T : ViewModel, IWizViewModel, new()
    {
        public Wiz()
        {
            UiViewModel = new T();
            // Sets the view model's Wiz to this wizard.
            WizViewModel = UiViewModel;

            WizButtonList.Add(new WizButton(WizButton.ButtonType.Back, BackButton));
            WizButtonList.Add(new WizButton(WizButton.ButtonType.Next, NextButton));
            WizButtonList.Add(new WizButton(WizButton.ButtonType.Cancel, CancelButton));

            AddPage(new WizPageWelcomeViewModel());
            AddPage(new PageProductViewModel());
            AddPage(new SaveViewModel());
        }

        /// <summary>
        /// The view model of the wizard's window.
        /// </summary>
        public T UiViewModel { get; private set; }
    }
}
