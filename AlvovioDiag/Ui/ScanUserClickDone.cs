/*
 * Sends a silent ping marking that the user has finished a scan, carrying the total seconds as a
 * text parameter.
 */
using System;

namespace Alvovio.Diag.Ui
{
    using System.Windows;
    
    using Alvovio.Diag.Framework;

    #region Imports

    #endregion

    public class ScanUserClickDone : Ping
    {
        public void SendPing(Double totalsecs)
        {
            Module = "Scan_User_Click_Done";
            ParameterList.Add(new Parameter("Total_Secs", totalsecs.ToString()));
            SendSilentPing();
        }
    }
}
