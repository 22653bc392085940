/*
 * Sends a Scan_Rpt_Error ping that says a report lacked enough information. The Not_Enough_Info
 * code goes both in Error and in a parameter. The names of the failing commands are passed through
 * SdConvert.FromList with a comma separator.
 */
using System.Collections.Generic;

namespace Alvovio.Diag.Framework
{
    internal class ScanRptError : Ping
    {        
        public static void SendPing(string scanId, string cmdGuid, List<string> errorList)
        {
            new ScanRptError(scanId, cmdGuid, errorList);
        }

        internal ScanRptError(string scanId, string cmdGuid, List<string> errorList)
            : base()
        {
            Module = "Scan_Rpt_Error";

            Error = "Not_Enough_Info";

            ParameterList.Add(new Parameter("Error", "Not_Enough_Info"));
            ParameterList.Add(new Parameter("Scan_Id", scanId));
            ParameterList.Add(new Parameter("Cmd_Guid", cmdGuid));
            ParameterList.Add(new Parameter("Error_Cmds", SdConvert.FromList(errorList, ",")));

            SendSilentPing();
        }
    }
}
