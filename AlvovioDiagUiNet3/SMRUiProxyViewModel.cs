/*
 * Holds the proxy form state and copies it to and from an SmrSetting. SelectedRadioBut picks the
 * mode: 1 direct, 2 system proxy, 3 manual. Its setter, like those of UseAutoConfigScript and
 * IsUserAuth, clears the fields the new state does not use and raises their change notifications,
 * because those fields are plain auto-properties that raise none. SetProxyUi loads a setting and
 * OkButton writes one back.
 */
namespace Alvovio.Diag.Ui.Net3
{
    class SMRUiProxyViewModel : UserControlViewModel<SMRUiProxy>
    {
        private int _SelectedRadioBut;
        public int SelectedRadioBut 
        {
            get
            {
                return _SelectedRadioBut;
            }
            set 
            {
                _SelectedRadioBut = value;
                base.OnPropertyChanged("SelectedRadioBut");
                base.OnPropertyChanged("AllowAutoConfig");

                // Modes 1 and 2 reset Address and Port. Mode 3 turns off the auto-config script,
                // whose setter then clears Url. Any other value clears nothing.
                switch (_SelectedRadioBut)
                {                    
                    case 1: //direct
                    case 2: //system proxy
                        Address = string.Empty;
                        Port = 0;
                        base.OnPropertyChanged("Address");
                        base.OnPropertyChanged("Port");
                        break;
                    case 3:
                        UseAutoConfigScript = false;
                        break;
                }
            }
        }
        
        public bool AllowAutoConfig
        {
            // True for modes 1 and 2, and also for any value below 1; false for 3 and above.
            get { return ((_SelectedRadioBut < 3) ? true : false); }
        }
        
        private bool _UseAutoConfigScript;
        public bool UseAutoConfigScript
        {
            get
            {
                return _UseAutoConfigScript;
            }
            set 
            {
                _UseAutoConfigScript = value;
                base.OnPropertyChanged("UseAutoConfigScript");

                if (_UseAutoConfigScript == false)
                {
                    Url = string.Empty;
                    base.OnPropertyChanged("Url");
                }
            }
        }

        public string Url { get; set; }
        public string Address { get; set; }
        public int Port { get; set; }

        private bool _IsUserAuth;
        public bool IsUserAuth 
        {
            get { return _IsUserAuth; }
            set 
            {
                _IsUserAuth = value;

                base.OnPropertyChanged("IsUserAuth");
                if (_IsUserAuth == false)
                {
                    Username = string.Empty;
                    base.OnPropertyChanged("Username");
                    Password = string.Empty;
                    base.OnPropertyChanged("Password");
                }
            }
        }
        public string Username { get; set; }
        public string Password { get; set; }

        internal SMRUiProxyViewModel(SMRUiProxy sMRUiProxy)
            : base(sMRUiProxy)
        {
            // Starting in mode 1 with authentication off leaves Address, Username and Password
            // empty and Port at 0. Url stays null until UseAutoConfigScript is set.
            SelectedRadioBut = 1;
            IsUserAuth = false;
        }

        internal void SetProxyUi(SmrSetting smrSetting)
        {
            // Order matters here, because the setters called later clear what was assigned
            // earlier. With UseAuthentication false, IsUserAuth empties the just-loaded Username
            // and Password. Mode 1 or 2 then empties Address and Port, and mode 3 switches
            // UseAutoConfigScript off and empties Url even if UseAutoScript was true. An
            // AutoConfig outside the three values leaves SelectedRadioBut as it was.
            Username = smrSetting.UserName;
            Password = smrSetting.Password;
            IsUserAuth = smrSetting.UseAuthentication;
            Address = smrSetting.ProxyAddress;
            Port = smrSetting.ProxyPort;
            Url = smrSetting.AutoScriptUrl;
            UseAutoConfigScript = smrSetting.UseAutoScript;

            if (smrSetting.AutoConfig == SmrSetting.AutoConfigType.DirectConnection)
            {
                SelectedRadioBut = 1;
            }
            else if (smrSetting.AutoConfig == SmrSetting.AutoConfigType.SystemProxy)
            {
                SelectedRadioBut = 2;
            }
            else if (smrSetting.AutoConfig == SmrSetting.AutoConfigType.Manual)
            {
                SelectedRadioBut = 3;
            }
        }

        /// <summary>
        /// UseAuthentication and UseAutoScript follow the credentials and the script address written
        /// back here, which are kept only while their boxes are ticked; an out-of-range
        /// SelectedRadioBut leaves AutoConfig unchanged.
        /// </summary>
        internal void OkButton(SmrSetting smrSetting)
        {
            smrSetting.UserName = IsUserAuth ? Username : string.Empty;
            smrSetting.Password = IsUserAuth ? Password : string.Empty;
            // Address and Port are copied as they are; in modes 1 and 2 they are empty and 0
            // unless edited after the mode was chosen.
            smrSetting.ProxyAddress = Address; 
            smrSetting.ProxyPort = Port;
            smrSetting.AutoScriptUrl = UseAutoConfigScript ? Url : string.Empty;

            switch (SelectedRadioBut)
            {
                case 1:
                    smrSetting.AutoConfig = SmrSetting.AutoConfigType.DirectConnection;
                    break;
                case 2:
                    smrSetting.AutoConfig = SmrSetting.AutoConfigType.SystemProxy;
                    break;
                case 3:
                    smrSetting.AutoConfig = SmrSetting.AutoConfigType.Manual;
                    break;               
            }
        }
    }
}
