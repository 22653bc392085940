/*
 * Translates the Sylink HeartbeatResult registry value into a readable message and stores it in
 * the EPClient.Comm.HeartbeatResult database variable. Codes 0 to 5 and 99 map to fixed texts, and
 * any other code, or a missing value, stores Unknown. Any exception from the lookup, the value
 * conversion or the write yields DataFormatterException.
 */
using System;

using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Heartbeat result from Sylink.xml
    /// </summary>
    public class GetCommHeartbeatResult : DataFormatter
    {
        public override SdCmdTbl.Status Run()
        {
            SdCmdTbl.Status status = SdCmdTbl.Status.DataFormatterFail;

            DbVar dbVar = new DbVar(Db);
            string commHeartbeatResult = string.Empty;
            try
            {
                StRegValue regResult = StRegValue.LookupByPath(Db, 
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC\SYLINK\Sylink",
                    "HeartbeatResult", Framework.SystemView.X32);

                // A missing registry value is reported the same way as an unrecognised code.
                if (regResult != null)
                {
                    // The value is read as an integer, so 4 means a profile arrived but failed to
                    // apply, while 6 falls to the default.
                    switch(regResult.IntValue)
                    {
                        case 0:
                            commHeartbeatResult = "Connection failure";
                            break;
                        case 1:
                            commHeartbeatResult = "Connection rejected as server is down";
                            break;
                        case 2:
                            commHeartbeatResult = "Profile updated with no new profile";
                            break;
                        case 3:
                            commHeartbeatResult = "Failed to download new profile";
                            break;
                        case 4:
                            commHeartbeatResult = "New profile was downloaded, but it failed to apply";
                            break;
                        case 5:
                            commHeartbeatResult = "Updating profile completed";
                            break;
                        case 99:
                            commHeartbeatResult = "Profile pending";
                            break;
                        default:
                            commHeartbeatResult = "Unknown";
                            break;
                    }
                }
                else
                {
                    commHeartbeatResult = "Unknown";
                }

                // Both branches reach this write, so a successful run always leaves a value for
                // EPClientDataFormatter.CommHeartbeatResult to read.
                dbVar.Set<String>("EPClient.Comm.HeartbeatResult", commHeartbeatResult, Source);
                status = SdCmdTbl.Status.DataFormatterOk;
            }
            catch (Exception) { status = SdCmdTbl.Status.DataFormatterException; }

            return status;
        }
    }
}
