using System;
using System.Text;
using System.Net.NetworkInformation;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;

using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os {
	/// <summary>
	/// Collects network host trip time and status
	/// </summary>
	public class ScPingStat: Collector {
		/// <summary>
		/// Base class method. Used by the framework to execute this collector command class
		/// </summary>
		public override SdCmdTbl.Status Run() {
			Sql.TransactionBegin(Db);
            CollectnPingStatistics();
			Sql.TransactionEnd(Db);
			return SdCmdTbl.Status.Success;
		}

		/// <summary>
		///  Collects trip time ans status of every host in an arry of hosts
		/// </summary>
		private void CollectnPingStatistics() {
			PingStat PingStatTbl = new PingStat();
			System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping();
            PingOptions pingoptions = new PingOptions();
            pingoptions.DontFragment = true;
            // A 32-byte ASCII payload, sent with DontFragment set.
            String data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
            String[] remoteHosts = {"www.yahoo.com", "liveupdate.alvovio.com"};
			// Populate info for each host in the list
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);
            // Milliseconds per host. Hosts are pinged one after another, so waiting on replies
            // adds up to about 240 ms.
            int timeout = 120;
            for (int i = 0; i < remoteHosts.Length; i++)
            {
                // New instance of the TableRow
				PingStatTbl = new PingStat();
                // Set the destination name
                PingStatTbl.Name = remoteHosts[i];
                PingReply reply = null;
                try
                {
                    // Send throws on errors such as a name that does not resolve. The reply then
                    // stays null and the host is recorded as Failure.
                    reply = p.Send(remoteHosts[i], timeout, buffer, pingoptions);
                }
                catch(Exception)
                {
                }
                if (reply == null)
                {
                    PingStatTbl.Status = "Failure";
                }
                else
                {
                    // Address is set only when present and TripTime only on success. Otherwise
                    // they stay unset in the row.
                    if (reply.Address != null)
                        PingStatTbl.Address = reply.Address.ToString();

                    if (reply.Status == IPStatus.Success)
                    {
                        PingStatTbl.TripTime = reply.RoundtripTime.ToString();
                        PingStatTbl.Status = "Success";
                    }
                    else
                    {
                        PingStatTbl.Status = "Failure";
                    }
                }
                // Write the values out
                PingStatTbl.Write(Db);
            }
		}
	}	// End of ScPingStat
}
