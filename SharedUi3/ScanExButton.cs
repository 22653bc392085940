/*
 * Toolbar button models bound by the scan results view. Each holds text, a tooltip, an image path
 * and a Clicked event wired at construction to a view model handler. IsEnabled raises
 * PropertyChanged, so bindings follow SetEnabled, which buttons marked IsAlwaysEnabled ignore.
 * Filter is always enabled; Copy and Insight start disabled and follow the selection.
 */
using System;

namespace Alvovio.Diag.Ui.Net3
{
    public abstract class ScanExButton : UiPropertyChange
    {
        bool _IsEnabled;
        public bool IsEnabled 
        { 
            get 
            {
                return _IsEnabled;
            } 
            set
            {
                _IsEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public virtual Boolean IsAlwaysEnabled
        {
            get
            {
                return false;
            }
        }

        public abstract string ImageFileName { get; }
        public string ToolTip { get; set; }
        public string Text { get; set; }
        public string UriSource
        {
            get
            {
                // Path into the SharedUi3 assembly's Images folder, e.g. Copy_32.png gives
                // /SharedUi3;component/Images/Copy_32.png.
                return "/SharedUi3;component/Images/" + ImageFileName;
            }
        }

        public event EventHandler Clicked;

        public ScanExButton(EventHandler clicked)
        {
            Clicked += (clicked);
        }

        /// <summary>
        /// Called from the view's Button_Click with the pressed Button as sender; does nothing when
        /// no handler is attached.
        /// </summary>
        public void OnClicked(object sender, EventArgs e)
        {
            if (Clicked != null)
            {
                Clicked(sender, e);
            }
        }

        /// <summary>
        /// Lets the selection drive most buttons, while always-enabled ones keep their current
        /// state.
        /// </summary>
        public void SetEnabled(bool isEnabled)
        {
            if (IsAlwaysEnabled == false)
                this.IsEnabled = isEnabled;

            return;
        }
    }

    public class ScanExButtonCopy : ScanExButton
    {
        public override string ImageFileName { get { return "Copy_32.png"; } }

        public ScanExButtonCopy(EventHandler clicked) : base(clicked)
        {
            Text = "Copy";
            ToolTip = "Copy the files to a single location.";
        }
    }
    public class ScanExButtonFilter : ScanExButton
    {
        public override string ImageFileName { get { return "Filter_32.png"; } }

        public override Boolean IsAlwaysEnabled
        {
            get
            {
                return true;
            }
        }

        public ScanExButtonFilter(EventHandler clicked) : base(clicked)
        {
            Text = "Filter";
            ToolTip = "Filter what files will be displayed.";
            // Set here because SetEnabled never changes it for this button.
            IsEnabled = true;
        }
    }

    public class ScanExButtonInsight : ScanExButton
    {
        public override string ImageFileName { get { return "Cloud.png"; } }

        public ScanExButtonInsight(EventHandler clicked)
            : base(clicked)
        {
            Text = "Insight";
            ToolTip = "Re-submit files to the Insight Cloud scanner.";
        }
    }

}
