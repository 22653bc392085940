/*
 * Collects OS updates and writes their grid view inside one transaction, committing only when both
 * steps finish.
 */
using Alvovio.Diag.Framework;
using Microsoft.Win32;
using System;
using System.Management;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	public class ScMsiOsUpdates : Collector
	{
		public override SdCmdTbl.Status Run ()
		{
            Sql.TransactionBegin(Db);
            // Per-hotfix errors are already absorbed inside CollectOsUpdates. Exceptions that
            // reach this catch, such as from the WMI enumeration or the view write, undo the whole
            // transaction and return Failed.
            try
            {
                OSUpdatesInfo.CollectOsUpdates(Db);
                WriteView();
                Sql.TransactionEnd(Db);
                return SdCmdTbl.Status.Completed;
            }
            catch (Exception)
            {
                Sql.TransactionRollBack(Db);
            }

			return SdCmdTbl.Status.Failed;
		}
		private void WriteView ()
		{
			// Shows patch name, install date and release type under the
			// InstalledApps_LT\OSUpdates_LT path.
			var sql = new Sql (Db, MSIOsUpdatesTbl.ToString ());
			sql.AddFields (new Field[] { MSIOsUpdatesTbl.PatchName_LTH, MSIOsUpdatesTbl.InstalledOn_LTH, MSIOsUpdatesTbl.ReleaseType_LTH});
			new ScGridView (sql, new ObjectName (this), @"InstalledApps_LT\OSUpdates_LT").Write (Db);
		}
    }
}
