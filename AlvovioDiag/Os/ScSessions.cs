/*
 * Enumerates the machine's network sessions and stores each as a NetworkSession record, then
 * writes a grid view sorted by client computer name, all inside one transaction.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Network = Alvovio.Diag.Framework.WinApi.Network;

namespace Alvovio.Diag.Os 
{
	public class ScSessions : Collector 
	{
		
		public override SdCmdTbl.Status Run ()
		{
			Sql.TransactionBegin(Db);
			var sessions =  Network.EnumSessions ();
			
			// A null enumeration skips the writes but still produces the view and returns
			// Completed.
			if (sessions != null)
			{
				foreach(var session in sessions)
				{
					WriteSession (session);
				}	
			}
			WriteView();
			Sql.TransactionEnd(Db);
			return SdCmdTbl.Status.Completed;
		}
		
		private void WriteSession(Network.SESSION_INFO_502 session)
		{
			// Session time maps to active seconds and idle time to idle seconds. The client type
			// is stored even though the view does not show it.
			new NetworkSession {
				Computer = session.sesi502_cname,
				User = session.sesi502_username,
				NumActiveSecs = session.sesi502_time,
				NumIdlSecs = session.sesi502_idle_time,
				ClientType = session.sesi502_cltype_name,
				TransportType = session.sesi502_transport
			}.Write(this.Db);
			return;
			
		}
		
		private void WriteView ()
		{
			var sql1 = new Sql (Db, NetworkSessionTbl.ToString ());
			sql1.AddFields(new Field[]{ NetworkSessionTbl.Computer_LTH,
										NetworkSessionTbl.User_LTH,
										NetworkSessionTbl.Transport_LTH,
										NetworkSessionTbl.Opens_LTH,
										NetworkSessionTbl.ActiveSecs_LTH,
										NetworkSessionTbl.IdleSecs_LTH
			});
			
			sql1.AddOrderBy(NetworkSessionTbl.Computer_LTH, SqlInst.OrderBy.Ascending);

			new ScGridView (sql1, new ObjectName (this), @"Network_LT\Sessions_LT").Write (Db);
		}
	}
}
