using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2.Dialog.PasswordRequest
{
    /// <summary>
    /// Asks for the user name and password of a server.
    /// </summary>
    public class PasswordRequest : SdForm
    {
        internal Label ServerLabel;
        internal Label UserNameLabel;
        internal TextBox UserNameBox;
        internal Label PasswordLabel;
        internal TextBox PasswordBox;
        internal Button OkButton;
        internal Button CancelButtonControl;

        public PasswordRequest()
        {
            ServerLabel = new Label();
            UserNameLabel = new Label();
            UserNameBox = new TextBox();
            PasswordLabel = new Label();
            PasswordBox = new TextBox();
            OkButton = new Button();
            CancelButtonControl = new Button();
            SuspendLayout();

            ServerLabel.AutoSize = true;
            ServerLabel.Location = new Point(12, 12);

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
            Controls.Add(ServerLabel);
            Controls.Add(UserNameLabel);
            Controls.Add(UserNameBox);
            Controls.Add(PasswordLabel);
            Controls.Add(PasswordBox);
            Controls.Add(OkButton);
            Controls.Add(CancelButtonControl);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PasswordRequest";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Password Required";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// The server the credentials are for, shown above the fields.
        /// </summary>
        public string ServerName
        {
            get { return _ServerName; }
            set
            {
                _ServerName = value;
                ServerLabel.Text = "Enter the user name and password for " + value + ":";
            }
        }
        string _ServerName;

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
