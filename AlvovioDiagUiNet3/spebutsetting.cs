/*
 * Home-page button that opens the settings panel. It keeps the scan button so the settings view
 * can write the shared rootkit flag and refresh that button's check box. Closing only returns to
 * the home view, because this button creates no record to dispose.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net3
{
    public class SPEButSetting : SMRHomePageButton
    {
        /// <summary>
        /// Set once by the constructor; SPESettingsViewModel reaches through it to update the scan
        /// button.
        /// </summary>
        internal SPEButScan SPEButScan { get; private set; }

        public override bool HasCheckBox
        {
            get { return (false); }
        }

        /// <summary>
        /// No check box is shown, so the texts are empty and this flag is only stored.
        /// </summary>
        public override bool IsCheckBoxChecked
        {
            get;
            set;
        }

        public override string CheckBoxText1
        {
            get
            {
                return (string.Empty);
            }
        }

        public override string CheckBoxText2
        {
            get
            {
                return (string.Empty);
            }
        }

        public override string ImageSource
        {
            get
            {
                return ("/AlvovioDiagUiNet3;component/Images/Setting.jpg");
            }
        }

        public override string Info
        {
            get
            {
                return ("Options for advanced users");
            }
        }

        public override string Title
        {
            get
            {
                return ("Settings");
            }
        }

        public SPEButSetting(ViewModel viewModel, GlobalSmr globalSmr, SPEButScan sPEButScan)
            : base(viewModel, globalSmr)
        {
            this.SPEButScan = sPEButScan;
        }

        public override void Clicked()
        {
            (this.ViewModel as SPEMainViewModel).SPEUiViewModel.DisplayPanel(new SPESettingsViewModel(this).Control as UIElement, new SMRUiViewModel.CloseView(this.CloseButton));
        }

        public override void CloseButton()
        {
            (this.ViewModel as SPEMainViewModel).SPEUiViewModel.DisplayHome();
        }
    }
}
