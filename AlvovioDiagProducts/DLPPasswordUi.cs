using System.Windows.Forms;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Scan option control of the Enforce server: asks for the password of the Enforce (Oracle)
    /// database, which the scans need to read it. DLPPasswordUiExt copies it to the product when
    /// the settings are saved.
    /// </summary>
    public class DLPPasswordUi : UserControl
    {
        private Label _PasswordLabel;
        private TextBox _PasswordBox;

        public DLPPasswordUi()
        {
            _PasswordLabel = new Label();
            _PasswordLabel.AutoSize = true;
            _PasswordLabel.Text = "Enforce database password:";
            _PasswordLabel.Dock = DockStyle.Top;

            _PasswordBox = new TextBox();
            _PasswordBox.UseSystemPasswordChar = true;
            _PasswordBox.Dock = DockStyle.Top;

            // Docked to the top in reverse order: the label above the box.
            Controls.Add(_PasswordBox);
            Controls.Add(_PasswordLabel);
            Height = _PasswordLabel.PreferredHeight + _PasswordBox.PreferredHeight + 6;
        }

        /// <summary>
        /// The password as typed.
        /// </summary>
        public string Password
        {
            get { return _PasswordBox.Text; }
        }
    }
}
