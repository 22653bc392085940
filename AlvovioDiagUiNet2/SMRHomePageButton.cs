using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Gives the texts of a home page button (title, info, check box texts) a place to be set:
    /// the shared button only reads them.
    /// </summary>
    public abstract class SMRHomePageButtonTexts : Alvovio.Diag.Ui.SMRHomePageButton
    {
        protected string _Title;
        protected string _Info;
        protected string _CheckBoxText1;
        protected string _CheckBoxText2;

        protected SMRHomePageButtonTexts(ViewModel viewModel, GlobalSmr globalSmr)
            : base(viewModel, globalSmr)
        {
        }

        public override string Title { get { return _Title; } }
        public override string Info { get { return _Info; } }
        public override string CheckBoxText1 { get { return _CheckBoxText1; } }
        public override string CheckBoxText2 { get { return _CheckBoxText2; } }
    }

    /// <summary>
    /// A button of the home page of the Power Eraser or Load Point Analysis window, working on
    /// the scan of that window. Its texts are language keys, shown translated once
    /// SetInitialTranslation ran.
    /// </summary>
    public abstract class SMRHomePageButton : SMRHomePageButtonTexts
    {
        protected SMRHomePageButton(ViewModel viewModel, SmrScan smrScan)
            : base(viewModel, smrScan)
        {
            SmrScan = smrScan;
        }

        public SmrScan SmrScan { get; private set; }

        public SmrItemFilters SmrItemFilters
        {
            get { return SmrScan.SmrItemFilters; }
        }

        public new string Title { get { return _Title; } set { _Title = value; } }
        public new string Info { get { return _Info; } set { _Info = value; } }
        public new string CheckBoxText1 { get { return _CheckBoxText1; } set { _CheckBoxText1 = value; } }
        public new string CheckBoxText2 { get { return _CheckBoxText2; } set { _CheckBoxText2 = value; } }

        /// <summary>
        /// Whether the user may change the check box.
        /// </summary>
        public virtual bool IsCheckBoxEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// The tool tip of the check box; null for none.
        /// </summary>
        public virtual string CheckBoxToolTip
        {
            get { return null; }
        }

        /// <summary>
        /// Replaces the language keys of the texts with their text in the app's language.
        /// </summary>
        protected void SetInitialTranslation()
        {
            _Title = LtStringEx.Translate(_Title);
            _Info = LtStringEx.Translate(_Info);
            _CheckBoxText1 = LtStringEx.Translate(_CheckBoxText1);
            _CheckBoxText2 = LtStringEx.Translate(_CheckBoxText2);
        }

        /// <summary>
        /// Makes the scan's engine; true when it wants a reboot first.
        /// </summary>
        protected bool CreateSmr()
        {
            return SmrScan.CreateSmr();
        }

        /// <summary>
        /// False when the user declines what the scan's settings ask for (a reboot).
        /// </summary>
        protected bool IsScanOk()
        {
            return SmrScan.IsScanOk();
        }
    }
}
