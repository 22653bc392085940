using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// How the SMR engine reaches the reputation service: the system's proxy settings, automatic
    /// detection, a proxy server of the user's, or a direct connection; an optional automatic
    /// configuration script; and proxy credentials.
    /// </summary>
    public class SMRUiProxy : SdUserControl
    {
        internal Label HeadingLabel;
        internal RadioButton SystemProxyRadio;
        internal RadioButton AutoDetectRadio;
        internal RadioButton ProxyServerRadio;
        internal RadioButton DirectRadio;
        internal Label AddressLabel;
        internal TextBox AddressBox;
        internal Label PortLabel;
        internal NumericUpDown PortBox;
        internal CheckBox AutoScriptCheck;
        internal TextBox AutoScriptBox;
        internal CheckBox AuthenticationCheck;
        internal Label UserNameLabel;
        internal TextBox UserNameBox;
        internal Label PasswordLabel;
        internal TextBox PasswordBox;

        public SMRUiProxy()
        {
            HeadingLabel = new Label();
            SystemProxyRadio = new RadioButton();
            AutoDetectRadio = new RadioButton();
            ProxyServerRadio = new RadioButton();
            DirectRadio = new RadioButton();
            AddressLabel = new Label();
            AddressBox = new TextBox();
            PortLabel = new Label();
            PortBox = new NumericUpDown();
            AutoScriptCheck = new CheckBox();
            AutoScriptBox = new TextBox();
            AuthenticationCheck = new CheckBox();
            UserNameLabel = new Label();
            UserNameBox = new TextBox();
            PasswordLabel = new Label();
            PasswordBox = new TextBox();
            ((System.ComponentModel.ISupportInitialize)(PortBox)).BeginInit();
            SuspendLayout();

            HeadingLabel.AutoSize = true;
            HeadingLabel.Font = new Font(Font, FontStyle.Bold);
            HeadingLabel.Location = new Point(4, 4);
            HeadingLabel.Text = "Proxy Settings";

            SetRadio(SystemProxyRadio, "Use the system proxy settings", 26);
            SetRadio(AutoDetectRadio, "Detect the proxy settings automatically", 48);
            SetRadio(DirectRadio, "Connect directly", 70);
            SetRadio(ProxyServerRadio, "Use this proxy server:", 92);

            AddressLabel.AutoSize = true;
            AddressLabel.Location = new Point(30, 118);
            AddressLabel.Text = "Address:";
            AddressBox.Location = new Point(100, 115);
            AddressBox.Size = new Size(180, 20);
            PortLabel.AutoSize = true;
            PortLabel.Location = new Point(290, 118);
            PortLabel.Text = "Port:";
            PortBox.Location = new Point(326, 115);
            PortBox.Maximum = 65535;
            PortBox.Size = new Size(70, 20);

            AutoScriptCheck.AutoSize = true;
            AutoScriptCheck.Location = new Point(12, 146);
            AutoScriptCheck.Text = "Use an automatic configuration script:";
            AutoScriptBox.Location = new Point(30, 168);
            AutoScriptBox.Size = new Size(366, 20);

            AuthenticationCheck.AutoSize = true;
            AuthenticationCheck.Location = new Point(12, 198);
            AuthenticationCheck.Text = "The proxy server requires a user name and password";
            UserNameLabel.AutoSize = true;
            UserNameLabel.Location = new Point(30, 224);
            UserNameLabel.Text = "User name:";
            UserNameBox.Location = new Point(100, 221);
            UserNameBox.Size = new Size(180, 20);
            PasswordLabel.AutoSize = true;
            PasswordLabel.Location = new Point(30, 250);
            PasswordLabel.Text = "Password:";
            PasswordBox.Location = new Point(100, 247);
            PasswordBox.Size = new Size(180, 20);
            PasswordBox.UseSystemPasswordChar = true;

            ProxyServerRadio.CheckedChanged += new EventHandler(UpdateEnabled);
            AutoScriptCheck.CheckedChanged += new EventHandler(UpdateEnabled);
            AuthenticationCheck.CheckedChanged += new EventHandler(UpdateEnabled);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.AddRange(new Control[] { HeadingLabel, SystemProxyRadio, AutoDetectRadio, DirectRadio, ProxyServerRadio,
                AddressLabel, AddressBox, PortLabel, PortBox, AutoScriptCheck, AutoScriptBox, AuthenticationCheck,
                UserNameLabel, UserNameBox, PasswordLabel, PasswordBox });
            Name = "SMRUiProxy";
            Size = new Size(410, 280);
            ((System.ComponentModel.ISupportInitialize)(PortBox)).EndInit();
            ResumeLayout(false);
            PerformLayout();

            SystemProxyRadio.Checked = true;
            UpdateEnabled(this, EventArgs.Empty);
        }

        static void SetRadio(RadioButton radio, string text, int top)
        {
            radio.AutoSize = true;
            radio.Location = new Point(12, top);
            radio.Text = text;
        }

        void UpdateEnabled(object sender, EventArgs e)
        {
            AddressBox.Enabled = PortBox.Enabled = ProxyServerRadio.Checked;
            AutoScriptBox.Enabled = AutoScriptCheck.Checked;
            UserNameBox.Enabled = PasswordBox.Enabled = AuthenticationCheck.Checked;
        }

        /// <summary>
        /// Shows the settings.
        /// </summary>
        public void SetSMRSettings(SmrSetting smrSetting)
        {
            switch (smrSetting.AutoConfig)
            {
                case SmrSetting.AutoConfigType.WebProxy:
                    AutoDetectRadio.Checked = true;
                    break;
                case SmrSetting.AutoConfigType.ProxyServer:
                    ProxyServerRadio.Checked = true;
                    break;
                case SmrSetting.AutoConfigType.DirectConnection:
                    DirectRadio.Checked = true;
                    break;
                default:
                    SystemProxyRadio.Checked = true;
                    break;
            }
            AddressBox.Text = smrSetting.ProxyAddress;
            PortBox.Value = Math.Max(PortBox.Minimum, Math.Min(PortBox.Maximum, smrSetting.ProxyPort));
            AutoScriptCheck.Checked = smrSetting.UseAutoScript;
            AutoScriptBox.Text = smrSetting.AutoScriptUrl;
            AuthenticationCheck.Checked = smrSetting.UseAuthentication;
            UserNameBox.Text = smrSetting.UserName;
            PasswordBox.Text = smrSetting.Password;
        }

        /// <summary>
        /// Writes what is shown into the settings.
        /// </summary>
        public void GetSMRSettings(SmrSetting smrSetting)
        {
            if (AutoDetectRadio.Checked)
            {
                smrSetting.AutoConfig = SmrSetting.AutoConfigType.WebProxy;
            }
            else if (ProxyServerRadio.Checked)
            {
                smrSetting.AutoConfig = SmrSetting.AutoConfigType.ProxyServer;
            }
            else if (DirectRadio.Checked)
            {
                smrSetting.AutoConfig = SmrSetting.AutoConfigType.DirectConnection;
            }
            else
            {
                smrSetting.AutoConfig = SmrSetting.AutoConfigType.IE;
            }
            smrSetting.ProxyAddress = AddressBox.Text.Trim();
            smrSetting.ProxyPort = (int)PortBox.Value;
            // The settings use a script when they have its address, and credentials when they
            // have any.
            smrSetting.AutoScriptUrl = AutoScriptCheck.Checked ? AutoScriptBox.Text.Trim() : string.Empty;
            smrSetting.UserName = AuthenticationCheck.Checked ? UserNameBox.Text : string.Empty;
            smrSetting.Password = AuthenticationCheck.Checked ? PasswordBox.Text : string.Empty;
        }
    }
}
