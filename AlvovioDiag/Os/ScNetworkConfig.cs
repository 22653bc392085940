/*
 * Runs the network collector chosen by Command. Only WinsockShowCatalog does any work, and other
 * values complete without effect. An exception is written to the debug log and returns Failed
 * instead of being rethrown.
 */
using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Al = Alvovio.Diag.Framework.Language;

namespace Alvovio.Diag.Os
{
	public class ScNetworkConfig : Collector
	{
		public NetworkConfigCmd Command { get; set; }

		public override SdCmdTbl.Status Run()
		{
			try
			{
				ObjectName name = new ObjectName(this);

				switch (Command)
				{
					case NetworkConfigCmd.WinsockShowCatalog:
						new WinsockShowCatalog(Db).CollectCatalog();
						break;
				}
			}
			catch (Exception ex)
			{
				DebugLog.Current.Write(DebugLog.EntryType.Exception, ex.Message);
				return SdCmdTbl.Status.Failed;
			}
			return SdCmdTbl.Status.Completed;
		}

		private void WriteView()
		{
		}
	}
}
