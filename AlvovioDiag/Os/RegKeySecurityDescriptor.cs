using System;
using System.Security;
using System.Security.AccessControl;
using Microsoft.Win32;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Security descriptor of a collected registry key.
	/// </summary>
	public class RegKeySecurityDescriptor : ItemSecurityDescriptor
	{
		private RegKeySecurityDescriptor(long uid, string sddl) : base(uid, true, sddl) { }

		/// <summary>
		/// Reads the security descriptor of the key key_path in view and stores it for the key row
		/// uid. Returns false when the key cannot be opened or its descriptor read.
		/// </summary>
		public static bool Collect(Db db, long uid, string key_path, SystemView view)
		{
			try
			{
				RegPath path = new RegPath(key_path);
				RegistryView registry_view = view == SystemView.Wow64 ? RegistryView.Registry32 : RegistryView.Registry64;
				using (RegistryKey hive = RegistryKey.OpenBaseKey((RegistryHive)(int)(uint)path.Hive, registry_view))
				{
					RegistryKey key = path.KeyPath == "" ? hive :
						hive.OpenSubKey(path.KeyPath, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadPermissions);
					if (key == null)
						return false;
					using (key)
					{
						Store(db, FileType.RegKey, uid, key.GetAccessControl(AccessControlSections.Owner | AccessControlSections.Group | AccessControlSections.Access));
					}
					return true;
				}
			}
			catch (SecurityException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (ArgumentException)
			{
			}
			return false;
		}

		/// <summary>
		/// The descriptor collected for the key row uid, or null.
		/// </summary>
		public static RegKeySecurityDescriptor Lookup(Db db, long uid)
		{
			string sddl = LookupSddl(db, FileType.RegKey, uid);
			return sddl == null ? null : new RegKeySecurityDescriptor(uid, sddl);
		}

		public bool CheckPermissions(RegistryRights rights, string sid)
		{
			return CheckRights((int)rights, sid);
		}
	}
}
