/*
 * Runs one ScEventLog for each event log on the local machine, giving each the same MaxEntries and
 * MaxHours and naming it after this collector and the log.
 */
using System.Diagnostics;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	public class ScEventLogsAll : Collector 
	{
		public int MaxEntries { get; set; }
		public uint MaxHours { get; set; }

		public override SdCmdTbl.Status Run ()
		{
			var eventLogs = System.Diagnostics.EventLog.GetEventLogs();
			foreach(var log in eventLogs){
				// Nothing catches exceptions inside the loop, so one from a single log ends Run
				// before the remaining logs are processed.
				ScEventLog scEvLog = new ScEventLog{LogName = log.Log, MaxEntries = this.MaxEntries, MaxHours = this.MaxHours};
				scEvLog.DirectCmd(new ObjectName(this,log.Log),log.Log);
			}
			return SdCmdTbl.Status.Completed;
		}
	
	}
}
