namespace Alvovio.Diag.Ui
{
    /// <summary>
    /// One button at the bottom of a wizard. The wizard enables, shows and relabels it as pages
    /// change; a click runs the wizard action given at construction.
    /// </summary>
    public class WizButton : UiPropertyChange
    {
        /// <summary>
        /// The spellings of one button share a value: NEXT is Next, Previous is Back.
        /// </summary>
        public enum ButtonType
        {
            Cancel,
            Next,
            Back,
            NEXT = Next,
            Previous = Back,
        }

        public enum Action
        {
            Enable,
            Disable,
        }

        public delegate void Click();

        private readonly Click _Click;
        private string _Text;
        private bool _IsEnabled;
        private bool _IsVisible;

        public WizButton(ButtonType type, Click buttonClick)
        {
            Type = type;
            _Click = buttonClick;
            _Text = DefaultText(type);
            _IsEnabled = true;
            _IsVisible = true;
        }

        public ButtonType Type { get; private set; }

        public string Text
        {
            get { return _Text; }
            set
            {
                _Text = value;
                OnPropertyChanged("Text");
            }
        }

        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public bool IsVisible
        {
            get { return _IsVisible; }
            set
            {
                _IsVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Runs the wizard action; a disabled or hidden button does nothing.
        /// </summary>
        public void ButtonClick()
        {
            if (IsEnabled && IsVisible && _Click != null)
            {
                _Click();
            }
        }

        /// <summary>
        /// Puts back the label the button was built with, after a page changed it.
        /// </summary>
        public void ResetText()
        {
            Text = DefaultText(Type);
        }

        /// <summary>
        /// Written out, since ToString of a value with two names may give either name.
        /// </summary>
        static string DefaultText(ButtonType type)
        {
            switch (type)
            {
                case ButtonType.Next:
                    return "Next";
                case ButtonType.Back:
                    return "Back";
                default:
                    return "Cancel";
            }
        }
    }
}
