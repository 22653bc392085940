namespace Alvovio.Diag.Ui.Net2
{
    using static Alvovio.Diag.Framework.Language;
    /// <summary>
    /// The answer of the exit survey, bound to its form: yes or no, and a comment that the
    /// More/Less link shows and hides.
    /// </summary>
    [Localize]
    public class HowHelpfulVM : FormViewModel<HowHelpful>
    {
        public bool IsYesChecked { get; set; }
        public bool IsNoChecked { get; set; }
        // Set before the base constructor binds the form to it.
        public string MoreLessStr { get; set; } = "More";
        public bool IsMoreDisplayed { get; set; }
        public string Comment { get; set; }

        internal void MoreLessClicked()
        {
            IsMoreDisplayed = !IsMoreDisplayed;
            MoreLessStr = IsMoreDisplayed ? "Less" : "More";
            OnPropertyChanged("IsMoreDisplayed");
            OnPropertyChanged("MoreLessStr");
        }
        internal void Exit()
        {   
        }
    }
}
