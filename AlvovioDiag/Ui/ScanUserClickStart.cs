/*
 * Sends a silent ping when a scan is started, carrying the product count, the scan count and who
 * started it; startedBy is also stored in Error.
 */
namespace Alvovio.Diag.Ui
{
    using System.Windows;
    using Alvovio.Diag.Framework;
    using Alvovio.Diag.Tables;

    #region Imports

    #endregion

    public class ScanUserClickStart : Ping
    {
        /// <summary>
        /// Reports -1 as the product count when no count is given.
        /// </summary>
        public void Ping(string startedBy, int scans)
        {
            Ping(startedBy, -1, scans);
        }

        public void Ping(string startedBy, int products, int scans)
        {
            Module = "Scan_User_Click_Start";
            Error = startedBy;
            ParameterList.Add(new Parameter("Product_Cnt", products.ToString()));
            ParameterList.Add(new Parameter("Scans_Cnt", scans.ToString()));
            ParameterList.Add(new Parameter("Started_By", startedBy));
            SendSilentPing();
        }
    }
}
