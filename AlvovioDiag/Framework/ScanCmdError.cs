/*
 * Sends a silent ping that describes a failed scan command. SendPing constructs and discards an
 * instance because the constructor does all the work. The constructor tags the Scan_Cmd_Error
 * module and puts the command status name in Error. It then adds the scan id, error id, source,
 * error text and product as named parameters and sends the ping.
 */
using System.Reflection;

using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    internal class ScanCmdError : Ping
    {        
        public static void SendPing(Alvovio.Diag.Tables.SdCmdTbl.Status status, string scanGuid, string errorId, string source, string errorStr, string product)
        {
            new ScanCmdError(status, scanGuid, errorId, source, errorStr, product);
        }

        internal ScanCmdError(Alvovio.Diag.Tables.SdCmdTbl.Status status, string scanGuid, string errorId, string source, string errorStr, string product)
            : base()
        {
            Module = "Scan_Cmd_Error";
            Error = status.ToString();

            ParameterList.Add(new Parameter("Scan_Id", scanGuid));
            ParameterList.Add(new Parameter("Error_Id", errorId));
            ParameterList.Add(new Parameter("Source", source));
            ParameterList.Add(new Parameter("ErrorStr", errorStr));
            ParameterList.Add(new Parameter("ForProduct", product));

            SendSilentPing();
        }
    }
}
