/*
 * Wizard button for the WPF UI that adds Padding and Margin, defaulting to 4 on every side and 2
 * on left and right; callers may change them after construction.
 */
using System.Windows;
using System.Windows.Controls;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Ui.Net3.Properties;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    public class WizButton : Alvovio.Diag.Ui.WizButton
    {
        public Thickness Padding { get; set; }
        public Thickness Margin { get; set; }

        public WizButton(WizButton.ButtonType type, WizButton.Click buttonClick)
            : base(type, buttonClick)
        {
            Padding = new Thickness(4);
            Margin = new Thickness(2, 0, 2, 0);
        }
    }
}
