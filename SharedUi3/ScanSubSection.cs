/*
 * One clickable entry under a scan section: a localized title, a colour, and the menu button and
 * subcommand it opens.
 */
using System.Windows.Media;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;

namespace Alvovio.Diag.Ui.Net3
{
    public class ScanSubSection
    {
        #region Properties

        public LtString SubSectionTitle { get; set; }
        public AppUi.Button Button { get; set; }
        public string ButtonSubCommand { get; set; }
        public SolidColorBrush Color { get; set; }
        #endregion
        /// <summary>
        /// The constructors chain, each adding one more field; the title and colour stay null when
        /// a shorter form is used.
        /// </summary>
        public ScanSubSection(AppUi.Button button, string buttonSubCommand) { Button = button; ButtonSubCommand = buttonSubCommand; }
        public ScanSubSection(AppUi.Button button, string buttonSubCommand, string title) : this(button, buttonSubCommand) { SubSectionTitle = new LtString(title); }
        public ScanSubSection(AppUi.Button button, string buttonSubCommand, string title, System.Windows.Media.SolidColorBrush color) : this(button, buttonSubCommand, title) { Color = color; }
        /// <summary>
        /// A click looks up the menu button by the enum value's name, opens it, and passes
        /// ButtonSubCommand on as the subcommand.
        /// </summary>
        public void Clicked() { (AppUi.Current as AppUi3).MenuButtons.OnButtonClick(Button.ToString()).OnSubCommand(this, new MenuButtonArgs(ButtonSubCommand)); }
    }
}
