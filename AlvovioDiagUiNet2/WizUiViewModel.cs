/*
 * Connects the WizUi form's controls to an IWiz. On creation it adds one status entry per wizard
 * page to the side panel and binds the Cancel, Next and Previous buttons to the wizard's button
 * objects. On load it shows the first page, and DisplayWizPanel swaps in whichever page is
 * current.
 */
using System;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    public class WizUiViewModel : FormViewModel<WizUi>, Alvovio.Diag.Ui.IWizViewModel
    {
        /// <summary>
        /// Must be set before Created is raised, since both event handlers read it.
        /// </summary>
        public IWiz Wiz { get; set; }
        internal FlowLayoutPanel WizSidePanel { get; set; }
        internal Label PageTitle { get; set; }
        internal Panel WizPanel { get; set; }
        internal Button ButtonCancel { get; set; }
        internal Button ButtonNext { get; set; }
        internal Button ButtonPrevious { get; set; }

        public WizUiViewModel()
        {
            Created += WizUiViewModel_Created;
            Loaded += WizUiViewModel_Loaded;
        }

        void WizUiViewModel_Created(object sender, object eventArgs)
        {
            foreach (var pageViewModel in Wiz.PageList)
            {
                WizSidePanel.Controls.Add(new WizStatus(pageViewModel));
            }

            // Find takes the first button of each type in ButtonList.
            SetButton(ButtonCancel, Wiz.ButtonList.Find(p => p.Type == WizButton.ButtonType.Cancel));
            SetButton(ButtonNext, Wiz.ButtonList.Find(p => p.Type == WizButton.ButtonType.Next));
            SetButton(ButtonPrevious, Wiz.ButtonList.Find(p => p.Type == WizButton.ButtonType.Previous));
        }

        void SetButton(Button button, WizButton wizButton)
        {
            // Clearing first stops a repeat call from adding a second binding to the same
            // property, which WinForms rejects with an exception.
            button.DataBindings.Clear();
            button.DataBindings.Add("Text", wizButton, "Text");
            button.DataBindings.Add("Enabled", wizButton, "IsEnabled");
            button.DataBindings.Add("Visible", wizButton, "IsVisible");
            button.Click += button_Click;
            // The Tag keeps the button type so one shared click handler can tell the three buttons
            // apart.
            button.Tag = wizButton.Type;
        }

        void button_Click(object sender, System.EventArgs e)
        {
            // Casts the Tag back to the type that SetButton stored and leaves the reaction to the
            // wizard.
            Wiz.ButtonClick((WizButton.ButtonType)((sender as ButtonBase).Tag));
        }

        public void Close()
        {
            (Control as WizUi).Close();
        }

        public void DisplayWizPanel()
        {
            // Removing the previous page's control first leaves only the current page in the
            // panel.
            WizPanel.Controls.Clear();
            PageTitle.DataBindings.Clear();
            // The title is bound again because the old binding still points at the previous page
            // object.
            PageTitle.DataBindings.Add("Text", Wiz.CurrentPage, "Title");
            var userControl = (((ViewModel)Wiz.CurrentPage).Control as UserControl);
            
            userControl.Dock = DockStyle.Fill;

            WizPanel.Controls.Add(userControl);
            // The page counts as loaded when focus enters it (WizPageViewModel): it gets the focus.
            userControl.Select();

            // Mono's bindings do not follow PropertyChanged: the buttons read the page's state again.
            foreach (Button button in new Button[] { ButtonCancel, ButtonNext, ButtonPrevious })
            {
                // ReadValue copies Text, Enabled and Visible from each WizButton into its control.
                foreach (Binding binding in button.DataBindings)
                {
                    binding.ReadValue();
                }
            }
        }

        void WizUiViewModel_Loaded(object sender, object eventArgs)
        {
            // Showing the first page waits for Loaded; Created only fills the side panel and binds
            // the buttons.
            Wiz.DisplayFirstPage();
        }
    }
}
