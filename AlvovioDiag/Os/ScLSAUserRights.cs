using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Records, for every user right of the local security policy, the accounts that hold it
	/// (LSAUserRightsTbl). LSAUserRights.CheckUserPrivilege and CheckCurrentUserPrivilege read them.
	/// </summary>
	public class ScLSAUserRights : Collector
	{
		/// <summary>
		/// Constant name of each right with the name the security policy shows for it.
		/// </summary>
		public static readonly Dictionary<string, string> _Privileges = new Dictionary<string, string>
		{
			{ "SeTcbPrivilege", "Act as part of the operating system" },
			{ "SeMachineAccountPrivilege", "Add workstations to domain" },
			{ "SeIncreaseQuotaPrivilege", "Adjust memory quotas for a process" },
			{ "SeBackupPrivilege", "Back up files and directories" },
			{ "SeChangeNotifyPrivilege", "Bypass traverse checking" },
			{ "SeSystemtimePrivilege", "Change the system time" },
			{ "SeCreatePagefilePrivilege", "Create a pagefile" },
			{ "SeCreateTokenPrivilege", "Create a token object" },
			{ "SeCreatePermanentPrivilege", "Create permanent shared objects" },
			{ "SeDebugPrivilege", "Debug programs" },
			{ "SeEnableDelegationPrivilege", "Enable computer and user accounts to be trusted for delegation" },
			{ "SeRemoteShutdownPrivilege", "Force shutdown from a remote system" },
			{ "SeAuditPrivilege", "Generate security audits" },
			{ "SeIncreaseBasePriorityPrivilege", "Increase scheduling priority" },
			{ "SeLoadDriverPrivilege", "Load and unload device drivers" },
			{ "SeLockMemoryPrivilege", "Lock pages in memory" },
			{ "SeSystemEnvironmentPrivilege", "Modify firmware environment values" },
			{ "SeManageVolumePrivilege", "Perform volume maintenance tasks" },
			{ "SeProfileSingleProcessPrivilege", "Profile single process" },
			{ "SeSystemProfilePrivilege", "Profile system performance" },
			{ "SeUndockPrivilege", "Remove computer from docking station" },
			{ "SeAssignPrimaryTokenPrivilege", "Replace a process level token" },
			{ "SeRestorePrivilege", "Restore files and directories" },
			{ "SeShutdownPrivilege", "Shut down the system" },
			{ "SeSyncAgentPrivilege", "Synchronize directory service data" },
			{ "SeTakeOwnershipPrivilege", "Take ownership of files or other objects" },
			{ "SeSecurityPrivilege", "Manage auditing and security log" },
			{ "SeNetworkLogonRight", "Access this computer from the network" },
			{ "SeRemoteInteractiveLogonRight", "Allow log on through Remote Desktop Services" },
			{ "SeDenyNetworkLogonRight", "Deny access to this computer from the network" },
			{ "SeDenyBatchLogonRight", "Deny log on as a batch job" },
			{ "SeDenyServiceLogonRight", "Deny log on as a service" },
			{ "SeDenyInteractiveLogonRight", "Deny log on locally" },
			{ "SeDenyRemoteInteractiveLogonRight", "Deny log on through Remote Desktop Services" },
			{ "SeBatchLogonRight", "Log on as a batch job" },
			{ "SeServiceLogonRight", "Log on as a service" },
			{ "SeInteractiveLogonRight", "Allow log on locally" }
		};

		#region LSA
		[StructLayout(LayoutKind.Sequential)]
		private struct LSA_UNICODE_STRING
		{
			public ushort Length;
			public ushort MaximumLength;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string Buffer;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct LSA_OBJECT_ATTRIBUTES
		{
			public int Length;
			public IntPtr RootDirectory;
			public IntPtr ObjectName;
			public uint Attributes;
			public IntPtr SecurityDescriptor;
			public IntPtr SecurityQualityOfService;
		}

		private const uint POLICY_VIEW_LOCAL_INFORMATION = 0x00000001;
		private const uint POLICY_LOOKUP_NAMES = 0x00000800;
		private const uint STATUS_SUCCESS = 0;
		private const uint STATUS_NO_MORE_ENTRIES = 0x8000001A;

		[DllImport("advapi32.dll", PreserveSig = true)]
		private static extern uint LsaOpenPolicy(IntPtr SystemName, ref LSA_OBJECT_ATTRIBUTES ObjectAttributes, uint DesiredAccess, out IntPtr PolicyHandle);

		[DllImport("advapi32.dll", PreserveSig = true)]
		private static extern uint LsaEnumerateAccountsWithUserRight(IntPtr PolicyHandle, ref LSA_UNICODE_STRING UserRight, out IntPtr EnumerationBuffer, out int CountReturned);

		[DllImport("advapi32.dll")]
		private static extern uint LsaFreeMemory(IntPtr Buffer);

		[DllImport("advapi32.dll")]
		private static extern uint LsaClose(IntPtr PolicyHandle);

		[DllImport("advapi32.dll")]
		private static extern int LsaNtStatusToWinError(uint Status);
		#endregion

		/// <summary>
		/// A right that cannot be read is logged and skipped; the others are still written.
		/// </summary>
		public override SdCmdTbl.Status Run()
		{
			LSA_OBJECT_ATTRIBUTES attributes = new LSA_OBJECT_ATTRIBUTES();
			attributes.Length = Marshal.SizeOf(typeof(LSA_OBJECT_ATTRIBUTES));
			IntPtr policy;
			try
			{
				uint status = LsaOpenPolicy(IntPtr.Zero, ref attributes, POLICY_VIEW_LOCAL_INFORMATION | POLICY_LOOKUP_NAMES, out policy);
				if (status != STATUS_SUCCESS)
				{
					DebugLog.Current.Write(DebugLog.EntryType.Exception, "LsaOpenPolicy failed: " + LsaNtStatusToWinError(status));
					return SdCmdTbl.Status.Failed;
				}
			}
			catch (Exception ex)
			{
				DebugLog.Current.Write(DebugLog.EntryType.Exception, ex.Message);
				return SdCmdTbl.Status.Failed;
			}

			Sql.TransactionBegin(Db);
			try
			{
				foreach (string right in _Privileges.Keys)
				{
					try
					{
						WriteRight(policy, right);
					}
					catch (Exception ex)
					{
						DebugLog.Current.Write(DebugLog.EntryType.Exception, right + ": " + ex.Message);
					}
				}
			}
			finally
			{
				LsaClose(policy);
			}
			WriteView();
			Sql.TransactionEnd(Db);
			return SdCmdTbl.Status.Completed;
		}

		private void WriteRight(IntPtr policy, string right)
		{
			LSA_UNICODE_STRING name = new LSA_UNICODE_STRING();
			name.Buffer = right;
			name.Length = (ushort)(right.Length * UnicodeByteCount);
			name.MaximumLength = (ushort)((right.Length + 1) * UnicodeByteCount);

			IntPtr buffer;
			int count;
			uint status = LsaEnumerateAccountsWithUserRight(policy, ref name, out buffer, out count);
			// No account holds this right.
			if (status == STATUS_NO_MORE_ENTRIES)
				return;
			if (status != STATUS_SUCCESS)
				throw new System.ComponentModel.Win32Exception(LsaNtStatusToWinError(status));
			try
			{
				// The buffer is an array of LSA_ENUMERATION_INFORMATION, each holding one SID pointer.
				for (int i = 0; i < count; i++)
				{
					IntPtr sidPointer = Marshal.ReadIntPtr(buffer, i * IntPtr.Size);
					SecurityIdentifier sid = new SecurityIdentifier(sidPointer);
					new LSAUserRights(right, sid.Value, AccountName(sid)).Write(Db);
				}
			}
			finally
			{
				LsaFreeMemory(buffer);
			}
		}

		private const int UnicodeByteCount = 2;

		/// <summary>
		/// "DOMAIN\name"; empty when the SID has no account name here.
		/// </summary>
		private static string AccountName(SecurityIdentifier sid)
		{
			try
			{
				return ((NTAccount)sid.Translate(typeof(NTAccount))).Value;
			}
			catch (Exception)
			{
			}
			return string.Empty;
		}

		private void WriteView()
		{
			Sql sql = new Sql(Db, LSAUserRightsTbl.ToString());
			sql.AddFields(new Field[] { LSAUserRightsTbl.Privilege_LTH, LSAUserRightsTbl.AccountName_LTH, LSAUserRightsTbl.SID_LTH });
			sql.AddOrderBy(LSAUserRightsTbl.Privilege_LTH, Sql.OrderBy.asc);
			new ScGridView(sql, new ObjectName(this), @"Os_LT\User_LT\UserRights_LT").Write(Db);
		}
	}
}
