using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// A page's entry in the wizard's list of pages: its name, in bold while it is shown.
    /// </summary>
    public class WizStatus : Label
    {
        readonly WizPageViewModel _Page;

        public WizStatus(WizPageViewModel page)
        {
            _Page = page;
            AutoSize = true;
            Margin = new Padding(3, 6, 3, 6);
            Text = page.DisplayName;

            page.Loaded += new ViewModel.ViewModelEventHandler(Page_Loaded);
            page.Unloaded += new ViewModel.ViewModelEventHandler(Page_Unloaded);
        }

        void Page_Loaded(object sender, object eventArgs)
        {
            Font = new Font(Font, FontStyle.Bold);
        }

        void Page_Unloaded(object sender, object eventArgs)
        {
            Font = new Font(Font, FontStyle.Regular);
        }
    }
}
