using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;

using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os {
	public class ScPendingUpdates: Collector {

		/// <summary>
		/// Base class method. Used by the framework to execute this script
		/// </summary>
		/// <returns>The status that determines the result of script cmd</returns>
		public override SdCmdTbl.Status Run() {
			// Any exception escaping the steps below rolls back the whole transaction, so no row
			// or view is kept and Failure is returned.
			Sql.TransactionBegin(Db);

			try {
				PendingUpdatesTbl pending = new PendingUpdatesTbl();
				var createDb = new CreateDb(Db);
				// The table is created before any row or view refers to it.
				createDb.TableCreate(pending);
				//Parse registry variable "PendingFileRenameOperations" which is located at
				//HKLM\SYSTEM\CurrentControlSet\Control\Session Manager
				ParseFileRenameRegistry();
				// Parse the registry for pending autoupdate reboots
				ParseAutoUpdate();
				//Write to LIST TABLE
				WriteView();

				Sql.TransactionEnd(Db);

				return SdCmdTbl.Status.Success;
			}
			catch (Exception) {
				Sql.TransactionRollBack(Db);
			}
			return SdCmdTbl.Status.Failure;
		}//End Run()

		/// <summary>
		/// Parse Registry PendingFilRenameOperations
		/// </summary>
		private void ParseFileRenameRegistry() {
			// New instance of a registry collector
			RegistryCollector registryCollector = new RegistryCollector(Db);
			string[] pending = null;
			try {
				// Get the PendingFileRenameOperations value if it exists
				StRegValue value = StRegValue.Lookup(Db, registryCollector.CollectValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager", "PendingFileRenameOperations", SystemView.Reg));
				// When the value is absent no row is written. The "not present" row is written
				// only when an exception is caught.
				if (StRegValue.IsPresent(value)) {
					//Collect info about the PendingFileRenameOperation"
					pending = value.MultiString;
					if (pending != null && pending.Length > 0) {
						// The multi-string holds source and destination in pairs. For {"A", "",
						// "B", "C"} this writes A as Delete source and B to C as Update source
						// file. With an odd count, pending[i + 1] throws after the earlier pairs
						// are written.
						for (int i = 0; i < pending.Length; i += 2) {
							string source = pending[i];
							string destination = pending[i + 1];
							CreatePendingUpdate(source, destination, "");
						}
					} else {
						CreatePendingUpdate("","","PendingFileRenameOperations value is empty");
					}
				}
			} catch (Exception) {
				CreatePendingUpdate("","","PendingFileRenameOperations value is not present");
			}
		}//End ParseFileRenameRegistry()

		/// <summary>
		/// Parse autoupdate process registry for a reboot key
		/// </summary>
		private void ParseAutoUpdate() {
			// New instance of a registry collector
			RegistryCollector registryCollector = new RegistryCollector(Db);
			try {
				// Get the AutoUpdate Reboot
				List<long> values = new List<long>();
				Int64 ret = registryCollector.CollectKeyValues("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\WindowsUpdate\\Auto Update\\RebootRequired", SystemView.Reg, out values);
				if ( ret != 0 && values.Count > 0) {
					foreach (Int64 id in values) {
						StRegValue value = StRegValue.Lookup(Db, id);
						// The value name goes into Destination, so a non-empty name places the row
						// in the reboot view.
						CreatePendingUpdate("", value.Name, "Application requires reboot");
					}
				}
			} catch (Exception) {
			}
		}//End ParseAutoUpdate()

		/// <summary>
		/// Creates a PendingUpdates table entry
		/// </summary>
		/// <param name="Source">Reboot key</param>
		/// <param name="Destination">Indicates if the file is being renamed and if so what the final name will be</param>
		/// <param name="UpdateType">Indicates the type of sources that are renames/deletes/updates on reboot</param>
		private void CreatePendingUpdate(string Source, string Destination, string UpdateType) {
			string myUpdateType;
			// An explicit type wins. Otherwise an empty destination means the source is deleted.
			// Arguments must not be null because of the Length checks.
			if (UpdateType.Length > 0) {
				myUpdateType = UpdateType;
			} else if (Destination.Length > 0) {
				myUpdateType = "Update source file";
			} else {
				myUpdateType = "Delete source";
			}

			PendingUpdates pend = new PendingUpdates(Source, Destination, myUpdateType);
			pend.Write(Db);
		}//End CreateUpdate ()

		/// <summary>
		/// Adds the views of the pending updates
		/// </summary>
		private void WriteView() {
			//Create 1st SQL command to get the sources requiring a delete
			Sql delete = new Sql(Db, PendingUpdatesTbl.ToString());
			delete.AddFields(PendingUpdatesTbl.Source_LTH, PendingUpdatesTbl.Destination_LTH, PendingUpdatesTbl.UpdateType_LTH);
			// The two views split rows on whether Destination is empty, so message rows with an
			// empty destination appear under PendingDelete.
			delete.Where.And(PendingUpdatesTbl.Destination_LTH, SqlWhere.Operator.Equals, "");
			// Create the view that shows this data
			ScGridView deleteView = new ScGridView(delete, new ObjectName(this), "Os_LT\\Applications_LT\\PendingDelete_LT");
			// Save the view
			deleteView.Write(Db);

			//Create 2st SQL command to get the sources requiring a reboot or file rename
			Sql reboot = new Sql(Db, PendingUpdatesTbl.ToString());
			reboot.AddFields(PendingUpdatesTbl.Source_LTH, PendingUpdatesTbl.Destination_LTH, PendingUpdatesTbl.UpdateType_LTH);
			reboot.Where.And(PendingUpdatesTbl.Destination_LTH, SqlWhere.Operator.NotEquals, "");
			// Create the view that shows this data
			ScGridView view = new ScGridView(reboot, new ObjectName(this), "Os_LT\\Applications_LT\\PendingReboot_LT");
			// Save the view
			view.Write(Db);
		}//End WriteView()

	}
}
