using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Collects the products Windows Installer installed, for every user, with their patches and
	/// features, and writes a grid of the products.
	/// </summary>
	public class ScMsiProducts : Collector
	{
		public override SdCmdTbl.Status Run()
		{
			// Products, patches, features and the view are written in one transaction; a failure
			// rolls them all back.
			Sql.TransactionBegin(Db);
			try
			{
				MsiProductInfo.CollectAllProducts(Db);
				WriteView();
				Sql.TransactionEnd(Db);
				return SdCmdTbl.Status.Completed;
			}
			catch (OperationCanceledException)
			{
				Sql.TransactionRollBack(Db);
				throw;
			}
			catch (Exception ex)
			{
				Sql.TransactionRollBack(Db);
				Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error, ex.ToString()));
			}
			return SdCmdTbl.Status.Failed;
		}

		private void WriteView()
		{
			Sql sql = new Sql(Db, MsiProductTbl.ToString());
			sql.AddFields(new Field[] { MsiProductTbl.ProductName_LTH, MsiProductTbl.DisplayVersion_LTH,
				MsiProductTbl.Publisher_LTH, MsiProductTbl.InstallDate_LTH, MsiProductTbl.InstallLocation_LTH,
				MsiProductTbl.Guid_LTH });
			sql.AddOrderBy(MsiProductTbl.ProductName_LTH, Sql.OrderBy.asc);
			new ScGridView(sql, new ObjectName(this), @"InstalledApps_LT\MsiProducts_LT").Write(Db);
		}
	}
}
