namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// One page of a wizard. The wizard asks the page which buttons apply and whether it may
    /// move on; Wiz and WizUi are set when the page is added to a wizard.
    /// </summary>
    public abstract class WizPageViewModel : ViewModel
    {
        public enum SdScrollBarVisibility
        {
            Hide,
            Visible,
        }

        /// <summary>
        /// Short name, as listed beside the pages.
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Heading shown above the page.
        /// </summary>
        public abstract string Title { get; }

        public virtual bool IsBackEnabled { get { return true; } }

        public virtual bool IsBackVisible { get { return true; } }

        public virtual bool IsNextEnabled { get { return true; } }

        /// <summary>
        /// Asked when Next is pressed; false keeps the wizard on this page.
        /// </summary>
        public virtual bool IsNextPageOk { get { return true; } }

        /// <summary>
        /// Asked when Back is pressed; false keeps the wizard on this page.
        /// </summary>
        public virtual bool IsPrevPageOk { get { return true; } }

        /// <summary>
        /// True when Next on this page ends the wizard.
        /// </summary>
        public virtual bool IsNextPageExit { get { return false; } }

        public virtual SdScrollBarVisibility HorizontalScrollBar { get { return SdScrollBarVisibility.Visible; } }

        /// <summary>
        /// The wizard this page belongs to.
        /// </summary>
        public Wiz Wiz { get; internal set; }

        /// <summary>
        /// The UI of the wizard, to redisplay its pages after a page was added or removed.
        /// </summary>
        public IWizUi WizUi
        {
            get { return (Wiz != null) ? Wiz.WizUi : null; }
        }
    }
}
