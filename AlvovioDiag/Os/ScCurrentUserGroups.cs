using System;
using System.Collections.Generic;
using System.Security.Principal;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Collector for CurrentUserGroups_LT table.
	/// </summary>
	public class ScCurrentUserGroups : Collector
	{
		// stores a list of current user's groups
		private List<KeyValuePair<string, string>> _CurrentGroups = null;
		
		/// <summary>
		/// Get the current user's group list.
		/// </summary>
		/// <returns>The status of operation.</returns>
		public override SdCmdTbl.Status Run()
		{
			App.Current.ProgressSubItem.Reset(Progress.ModeType.Circular, "Getting current user groups");
			Sql.TransactionBegin(this.Db);
			try
			{
				// to avoid debugger break if variable not initialized
				WindowsIdentity currUser = null;
				// get the list of user groups
				currUser = WindowsIdentity.GetCurrent();
				// An unauthenticated identity writes no rows, but the transaction still ends and
				// Completed is returned.
				if (currUser != null && currUser.IsAuthenticated)
				{
					IdentityReferenceCollection groups = currUser.Groups;
					App.Current.ProgressSubItem.Reset(Progress.ModeType.Fixed,
						"Getting current user groups", groups.Count);
					_CurrentGroups = new List<KeyValuePair<string, string>>();

					Alvovio.Diag.Framework.SymThreadPool threadPool =
						new Alvovio.Diag.Framework.SymThreadPool(10);
					foreach (IdentityReference group in groups)
					{
						// Each delegate captures its own copy of the group.
						IdentityReference threadlocal_group = group;
						threadPool.Begin(delegate(SymThreadPool p) { this.AddGroup(threadlocal_group); });
					}

					int I = 0;
					try
					{
						// Polls every 250 ms so cancellation is checked while lookups run. The
						// list is locked because workers add to it at the same time.
						while (!threadPool.Wait(250))
						{
							CheckForCancel();
							lock (_CurrentGroups)
							{
								for (; I < _CurrentGroups.Count; I++)
								{
									App.Current.ProgressSubItem.Increment();
								}
							}
						}
					}
					catch (OperationCanceledException)
					{
						// Pending lookups are cancelled before rethrowing, so the outer handler
						// can roll back.
						threadPool.Cancel();
						throw;
					}

					// get the list of current user groups
					lock (_CurrentGroups)
					{
						// Rows are written in the order the lookups finished, not the order of the
						// groups.
						foreach (KeyValuePair<string, string> kvpair in _CurrentGroups)
						{
							new CurrentUserGroups(kvpair.Key, kvpair.Value).Write(this.Db);
						}
					}
				}
				Sql.TransactionEnd(this.Db);
				return SdCmdTbl.Status.Completed;
			}
			catch (OperationCanceledException)
			{
				Sql.TransactionRollBack(this.Db);
				throw;
			}
			catch (Exception ex)
			{
				Sql.TransactionRollBack(this.Db);
				Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Exception, ex.ToString()));
			}
			// Exceptions other than cancellation are rolled back, logged and reported as Error
			// instead of rethrown.
			return SdCmdTbl.Status.Error;
		}

		/// <summary>
		/// Parse the <paramref name="group"/> to obtain the group's name
		/// and SID and add to the current groups list.
		/// </summary>
		/// <param name="group">The user's group.</param>
		private void AddGroup(IdentityReference group)
		{
			// The cast expects Groups to hold SecurityIdentifier entries.
			SecurityIdentifier sid = (SecurityIdentifier)group;
			string group_name = "";
			// SIDs that cannot map to an account are skipped entirely.
			if (sid.IsValidTargetType(typeof(NTAccount)))
			{
				// If the translation below fails, the SID string stays as the name. The key is
				// always the SID string.
				group_name = group.Value;
				try
				{
					// IdentityReference.Translate() sometimes calls into an unmanaged code
					// which may cause time out, since IdentityReference does not allow to
					// set time out, to workaround this issue using multi-thread.
					NTAccount ntAccount = (NTAccount)sid.Translate(typeof(NTAccount));
					group_name = ntAccount.Value;
				}
				catch (Exception) {}
				lock (_CurrentGroups)
				{
					_CurrentGroups.Add(new KeyValuePair<string, string>(group.Value, group_name));
				}
			}
		}
	}
}
