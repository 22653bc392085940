/*
 * Converts the Sylink HeartbeatComplete registry value, a count of seconds since the Unix epoch,
 * into date text stored in EPClient.Comm.LastHeartbeatDT.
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
    /// Last heartbeat date from Sylink.xml on Client
    /// </summary>
    public class GetCommLastHeartbeatDT : DataFormatter
    {
        public override SdCmdTbl.Status Run()
        {
            SdCmdTbl.Status status = SdCmdTbl.Status.DataFormatterFail;

            DbVar dbVar = new DbVar(Db);
            long commLasHB = 0;
            try
            {
                StRegValue regLastHB = StRegValue.LookupByPath(Db, 
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC\SYLINK\Sylink",
                    "HeartbeatComplete", Framework.SystemView.X32);

                // A missing value leaves the count at 0, so the epoch itself is stored rather than
                // Unknown.
                if (regLastHB != null)
                {
                    commLasHB = regLastHB.LongValue;
                }

                DateTime lastHB = new DateTime(1970, 1, 1);
                // A count of 3600 becomes one hour after the epoch, and the stored text uses the
                // current culture's format.
                lastHB = lastHB.AddSeconds(commLasHB);

                dbVar.Set<String>("EPClient.Comm.LastHeartbeatDT", lastHB.ToString(), Source);
                status = SdCmdTbl.Status.DataFormatterOk;
            }
            catch (Exception) { status = SdCmdTbl.Status.DataFormatterException; }

            return status;
        }
    }
}
