using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2.Dialog.ProxyPasswordRequest
{
    /// <summary>
    /// Asks for the user name and password of the proxy server.
    /// </summary>
    public class ProxyPasswordRequest : SdForm
    {
        internal Label InfoLabel;
        internal Label UserNameLabel;
        internal TextBox UserNameBox;
        internal Label PasswordLabel;
        internal TextBox PasswordBox;
        internal Button OkButton;
        internal Button CancelButtonControl;

        public ProxyPasswordRequest()
        {
            InfoLabel = new Label();
            UserNameLabel = new Label();
            UserNameBox = new TextBox();
            PasswordLabel = new Label();
            PasswordBox = new TextBox();
            OkButton = new Button();
            CancelButtonControl = new Button();
            SuspendLayout();

            InfoLabel.AutoSize = true;
            InfoLabel.Location = new Point(12, 12);
            InfoLabel.Text = "The proxy server requires a user name and password:";

            UserNameLabel.AutoSize = true;
            UserNameLabel.Location = new Point(12, 42);
            UserNameLabel.Text = "User name:";

            UserNameBox.Location = new Point(100, 39);
            UserNameBox.Size = new Size(200, 20);

            PasswordLabel.AutoSize = true;
            PasswordLabel.Location = new Point(12, 70);
            PasswordLabel.Text = "Password:";

            PasswordBox.Location = new Point(100, 67);
            PasswordBox.Size = new Size(200, 20);
            PasswordBox.UseSystemPasswordChar = true;

            OkButton.DialogResult = DialogResult.OK;
            OkButton.Location = new Point(144, 102);
            OkButton.Size = new Size(75, 23);
            OkButton.Text = "OK";
            OkButton.UseVisualStyleBackColor = true;

            CancelButtonControl.DialogResult = DialogResult.Cancel;
            CancelButtonControl.Location = new Point(225, 102);
            CancelButtonControl.Size = new Size(75, 23);
            CancelButtonControl.Text = "Cancel";
            CancelButtonControl.UseVisualStyleBackColor = true;

            AcceptButton = OkButton;
            CancelButton = CancelButtonControl;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(314, 137);
            Controls.Add(InfoLabel);
            Controls.Add(UserNameLabel);
            Controls.Add(UserNameBox);
            Controls.Add(PasswordLabel);
            Controls.Add(PasswordBox);
            Controls.Add(OkButton);
            Controls.Add(CancelButtonControl);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ProxyPasswordRequest";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Proxy Password";
            ResumeLayout(false);
            PerformLayout();
        }

        public string UserName
        {
            get { return UserNameBox.Text; }
        }

        public string Password
        {
            get { return PasswordBox.Text; }
        }
    }
}
