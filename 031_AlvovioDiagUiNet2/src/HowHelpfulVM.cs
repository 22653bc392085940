namespace Alvovio.Diag.Ui.Net2
{
    using static Alvovio.Diag.Framework.Language;
    /// <summary>
    /// Plain settable flags and text for the feedback form; neither handler below changes them, so
    /// their values come only from outside this class.
    /// </summary>
    [Localize]
    public class HowHelpfulVM : FormViewModel<HowHelpful>
    {
        public bool IsYesChecked { get; set; }
        public bool IsNoChecked { get; set; }
        public string MoreLessStr { get; set; }
        public bool IsMoreDisplayed { get; set; }
        public string Comment { get; set; }

        internal void MoreLessClicked()
        {
        }
        internal void Exit()
        {   
        }
    }
}
