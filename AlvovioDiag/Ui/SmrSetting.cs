using System;

namespace Alvovio.Diag.Ui
{
  public class SmrSetting
  {
    public enum AutoConfigType { IE, WebProxy, ProxyServer, DirectConnection, SystemProxy = IE, Manual = ProxyServer }

    #region properties
    public AutoConfigType AutoConfig { get; set; }
    /// <summary>
    /// return true if a non-empty auto script url is set
    /// </summary>
    public bool UseAutoScript 
    { 
      get 
      {
        if (String.IsNullOrEmpty(AutoScriptUrl))
        {
          return false;
        }
        return true; 
      } 
    }
    public string AutoScriptUrl { get; set; }
    public string ProxyAddress { get; set; }
    public int ProxyPort { get; set; }
    public bool UseAuthentication 
    {
      get 
      {
        // Either a user name or a password alone counts as using authentication.
        if (String.IsNullOrEmpty(UserName) && String.IsNullOrEmpty(Password))
        {
          return false;
        }
        return true;
      } 
    }
    public string UserName { get; set; }
    public string Password { get; set; }
    public bool ScanRootKit { get; set; }
    /// <summary>
    /// Set for the scan that runs after the reboot of a rootkit scan: the engine reads the boot-time
    /// rootkit results, and no further reboot is asked for.
    /// </summary>
    public bool UseRootKitResults { get; set; }
    #endregion

    #region constructors
    public SmrSetting()
    {
      AutoConfig = AutoConfigType.IE;
    }
    #endregion
  }
}
