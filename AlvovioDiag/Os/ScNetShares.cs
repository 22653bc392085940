/*
 * Enumerates the machine's network shares and writes each as a NetworkShare record, then writes a
 * grid view sorted by share name, all within one transaction.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

using Network = Alvovio.Diag.Framework.WinApi.Network;

namespace Alvovio.Diag.Os
{
	public class ScNetShares : Collector
	{
		public override SdCmdTbl.Status Run ()
		{
			Sql.TransactionBegin(Db);
			var shares = Network.EnumShares ();

			// A null result writes no shares, but the view is still written and Completed is
			// returned.
			if (shares != null) {
				foreach (var share in shares) {
					WriteShare (share);
				}
			}

			WriteView ();
			Sql.TransactionEnd(Db);
			return SdCmdTbl.Status.Completed;
		}

		private void WriteShare (Network.SHARE_INFO_502 share)
		{
			// Stores both the text from ConvertShareType and the raw numeric share type.
			new NetworkShare {
				Name = share.shi502_netname,
				TypeStr= Network.ConvertShareType(share.shi502_type),
				TypeI= share.shi502_type,
				Remark = share.shi502_remark,
				MaxConnections = share.shi502_max_uses,
				Connections = share.shi502_current_uses,
				Path = share.shi502_path,
			}.Write (this.Db);
			return;
		}

		private void WriteView ()
		{
			var sql = new Sql (Db, NetworkShareTbl.ToString ());
			sql.AddFields(new Field[]{ NetworkShareTbl.Name_LTH,
									   NetworkShareTbl.Type_LTHD,
									   NetworkShareTbl.Remark_LTH,
									   NetworkShareTbl.Connections_LTH,
									   NetworkShareTbl.MaxConnections_LTH,
									   NetworkShareTbl.Path_LTH
			});

			sql.AddOrderBy(NetworkShareTbl.Name_LTH, SqlInst.OrderBy.Ascending);

			new ScGridView (sql, new ObjectName (this), @"Network_LT\Shares_LT").Write (Db);
		}
	}
}
