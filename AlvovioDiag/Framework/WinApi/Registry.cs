using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;

using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Framework.WinApi
{
	/// <summary>
	/// The registry functions that <see cref="Win.RegKey"/> and <see cref="WritableRegKey"/> call,
	/// with the signatures of the advapi32/ntdll functions of the same names, written over
	/// Microsoft.Win32.RegistryKey so that they work wherever RegistryKey does.
	/// </summary>
	/// <remarks>
	/// The handles are the predefined hive handles (<see cref="StRegEnum.ToHandle(RegHive)"/>) and
	/// the handles these functions return; every returned handle must be released with
	/// <see cref="RegCloseKey"/>. The registry view is chosen as in Win32, by the
	/// <see cref="RegistrySam.Wow64_64Key"/> and <see cref="RegistrySam.Wow64_32Key"/> bits of the
	/// access mask when a hive is opened; keys opened below a handle keep its view.
	/// </remarks>
	public static class Registry
	{
		/// <summary>
		/// Registry key access rights (REGSAM). The values are the Win32 masks, which are also the
		/// values of RegistryRights.
		/// </summary>
		[Flags]
		public enum RegistrySam : uint
		{
			SetValue = 0x0002,
			CreateSubKey = 0x0004,
			CreateLink = 0x0020,
			Wow64_64Key = 0x0100,
			Wow64_32Key = 0x0200,
			Delete = 0x00010000,
			WriteDac = 0x00040000,
			WriteOwner = 0x00080000,
			/// <summary>KEY_READ: STANDARD_RIGHTS_READ | QUERY_VALUE | ENUMERATE_SUB_KEYS | NOTIFY.</summary>
			Read = 0x00020019
		}

		/// <summary>
		/// Rights that need the key opened for writing.
		/// </summary>
		private const RegistrySam WriteRights = RegistrySam.SetValue | RegistrySam.CreateSubKey | RegistrySam.CreateLink |
		                                        RegistrySam.Delete | RegistrySam.WriteDac | RegistrySam.WriteOwner;

		/// <summary>
		/// An open key: the RegistryKey and where it is, so that it can be reopened or deleted.
		/// </summary>
		private sealed class OpenKey
		{
			public RegistryKey Key;
			public RegistryHive Hive;
			public RegistryView View;
			public String Path;
		}

		private static readonly Dictionary<IntPtr, OpenKey> _open_keys = new Dictionary<IntPtr, OpenKey>();

		/// <summary>
		/// Handles are numbered in steps of 4 from 4, so they never meet the predefined hive
		/// handles (0x80000000 and up, sign-extended on 64-bit).
		/// </summary>
		private static Int64 _last_handle = 0;

		/// <summary>
		/// Opens a key for the access in <paramref name="samDesired"/>. Read access is always
		/// included, so every key can be read. An empty or null subkey opens the key itself again.
		/// </summary>
		/// <returns>ERROR_SUCCESS, ERROR_FILE_NOT_FOUND when the key does not exist, ERROR_ACCESS_DENIED, ...</returns>
		public static WinError RegOpenKeyEx(IntPtr hKey, String lpSubKey, RegistrySam samDesired, out IntPtr phkResult)
		{
			phkResult = IntPtr.Zero;

			OpenKey parent;
			WinError error = Lookup(hKey, samDesired, out parent);
			if (error != WinError.ERROR_SUCCESS)
				return error;

			String path = Combine(parent.Path, lpSubKey);
			try
			{
				RegistryRights rights = (RegistryRights)((samDesired | RegistrySam.Read) & ~(RegistrySam.Wow64_64Key | RegistrySam.Wow64_32Key));
				RegistryKeyPermissionCheck check = ((samDesired & WriteRights) != 0) ? RegistryKeyPermissionCheck.ReadWriteSubTree : RegistryKeyPermissionCheck.ReadSubTree;

				RegistryKey key = RegistryKey.OpenBaseKey(parent.Hive, parent.View);
				if (path != "")
				{
					using (RegistryKey base_key = key)
					{
						key = base_key.OpenSubKey(path, check, rights);
					}
				}
				if (key == null)
					return WinError.ERROR_FILE_NOT_FOUND;

				phkResult = Add(key, parent.Hive, parent.View, path);
				return WinError.ERROR_SUCCESS;
			}
			catch (Exception e) when (IsRegistryError(e))
			{
				return ToWinError(e);
			}
		}

		/// <summary>
		/// Creates a subkey, or opens it if it exists. The parent key must have been opened with
		/// <see cref="RegistrySam.CreateSubKey"/> access.
		/// </summary>
		public static WinError RegCreateKeyEx(IntPtr hKey, String lpSubKey, RegistrySam samDesired, out IntPtr phkResult)
		{
			phkResult = IntPtr.Zero;

			OpenKey parent;
			WinError error = Lookup(hKey, samDesired, out parent);
			if (error != WinError.ERROR_SUCCESS)
				return error;

			try
			{
				RegistryKeyPermissionCheck check = ((samDesired & WriteRights) != 0) ? RegistryKeyPermissionCheck.ReadWriteSubTree : RegistryKeyPermissionCheck.ReadSubTree;
				RegistryKey key = parent.Key.CreateSubKey(lpSubKey, check);
				if (key == null)
					return WinError.ERROR_FILE_NOT_FOUND;

				phkResult = Add(key, parent.Hive, parent.View, Combine(parent.Path, lpSubKey));
				return WinError.ERROR_SUCCESS;
			}
			catch (Exception e) when (IsRegistryError(e))
			{
				return ToWinError(e);
			}
		}

		/// <summary>
		/// Writes a value from its raw data (<see cref="Win.RegValue.Data"/>). The kinds RegistryKey
		/// can store are written: strings, expandable strings, multi-strings, binary, dword and
		/// qword; other kinds give ERROR_INVALID_PARAMETER.
		/// </summary>
		public static WinError RegSetValueEx(IntPtr hKey, String lpValueName, RegValueKind dwType, Byte[] lpData)
		{
			RegistryKey key = GetKey(hKey);
			if (key == null)
				return WinError.ERROR_INVALID_HANDLE;

			RegistryValueKind kind;
			switch (dwType)
			{
				case RegValueKind.String: kind = RegistryValueKind.String; break;
				case RegValueKind.ExpandString: kind = RegistryValueKind.ExpandString; break;
				case RegValueKind.MultiString: kind = RegistryValueKind.MultiString; break;
				case RegValueKind.Binary: kind = RegistryValueKind.Binary; break;
				case RegValueKind.Dword: kind = RegistryValueKind.DWord; break;
				case RegValueKind.Qword: kind = RegistryValueKind.QWord; break;
				default: return WinError.ERROR_INVALID_PARAMETER;
			}

			try
			{
				key.SetValue(lpValueName ?? "", new Win.RegValue(lpValueName, dwType, lpData).GetValue(), kind);
				return WinError.ERROR_SUCCESS;
			}
			catch (Exception e) when (IsRegistryError(e))
			{
				return ToWinError(e);
			}
		}

		/// <returns>ERROR_SUCCESS, or ERROR_FILE_NOT_FOUND when there is no such value.</returns>
		public static WinError RegDeleteValue(IntPtr hKey, String lpValueName)
		{
			RegistryKey key = GetKey(hKey);
			if (key == null)
				return WinError.ERROR_INVALID_HANDLE;

			try
			{
				key.DeleteValue(lpValueName ?? "", true);
				return WinError.ERROR_SUCCESS;
			}
			catch (ArgumentException)
			{
				return WinError.ERROR_FILE_NOT_FOUND;
			}
			catch (Exception e) when (IsRegistryError(e))
			{
				return ToWinError(e);
			}
		}

		/// <summary>
		/// Deletes the key of the handle, which must have no subkeys. The handle stays open and
		/// must still be closed.
		/// </summary>
		/// <returns>The NTSTATUS: zero on success.</returns>
		public static IntPtr NtDeleteKey(IntPtr KeyHandle)
		{
			const UInt32 STATUS_UNSUCCESSFUL = 0xC0000001;
			const UInt32 STATUS_INVALID_HANDLE = 0xC0000008;
			const UInt32 STATUS_ACCESS_DENIED = 0xC0000022;
			const UInt32 STATUS_OBJECT_NAME_NOT_FOUND = 0xC0000034;
			const UInt32 STATUS_CANNOT_DELETE = 0xC0000121;

			OpenKey open_key;
			lock (_open_keys)
			{
				if (!_open_keys.TryGetValue(KeyHandle, out open_key))
					return new IntPtr(unchecked((Int32)STATUS_INVALID_HANDLE));
			}

			// A hive cannot be deleted.
			if (open_key.Path == "")
				return new IntPtr(unchecked((Int32)STATUS_CANNOT_DELETE));

			Int32 separator = open_key.Path.LastIndexOf('\\');
			String parent_path = (separator < 0) ? "" : open_key.Path.Substring(0, separator);
			String name = open_key.Path.Substring(separator + 1);

			UInt32 status;
			try
			{
				using (RegistryKey base_key = RegistryKey.OpenBaseKey(open_key.Hive, open_key.View))
				using (RegistryKey parent = (parent_path == "") ? null : base_key.OpenSubKey(parent_path, true))
				{
					if (parent_path != "" && parent == null)
						status = STATUS_OBJECT_NAME_NOT_FOUND;
					else
					{
						(parent ?? base_key).DeleteSubKey(name, true);
						status = 0;
					}
				}
			}
			catch (InvalidOperationException)
			{
				// The key has subkeys.
				status = STATUS_CANNOT_DELETE;
			}
			catch (ArgumentException)
			{
				status = STATUS_OBJECT_NAME_NOT_FOUND;
			}
			catch (Exception e) when (IsRegistryError(e))
			{
				status = (e is SecurityException || e is UnauthorizedAccessException) ? STATUS_ACCESS_DENIED : STATUS_UNSUCCESSFUL;
			}

			return new IntPtr(unchecked((Int32)status));
		}

		/// <summary>
		/// Gets the time the key was last written, through advapi32 on the handle of the
		/// RegistryKey.
		/// </summary>
		public static WinError RegQueryInfoKey(IntPtr hKey, out System.Runtime.InteropServices.ComTypes.FILETIME lpftLastWriteTime)
		{
			lpftLastWriteTime = new System.Runtime.InteropServices.ComTypes.FILETIME();

			RegistryKey key = GetKey(hKey);
			if (key == null)
				return WinError.ERROR_INVALID_HANDLE;

			return (WinError)_internals.RegQueryInfoKey(key.Handle, null, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero,
				IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, out lpftLastWriteTime);
		}

		/// <summary>
		/// Releases a handle returned by <see cref="RegOpenKeyEx"/> or <see cref="RegCreateKeyEx"/>.
		/// </summary>
		public static WinError RegCloseKey(IntPtr hKey)
		{
			OpenKey open_key;
			lock (_open_keys)
			{
				if (!_open_keys.TryGetValue(hKey, out open_key))
					return WinError.ERROR_INVALID_HANDLE;
				_open_keys.Remove(hKey);
			}

			open_key.Key.Close();
			return WinError.ERROR_SUCCESS;
		}

		/// <summary>
		/// Gets the RegistryKey of an open handle, or null if the handle is not open.
		/// </summary>
		internal static RegistryKey GetKey(IntPtr hKey)
		{
			OpenKey open_key;
			lock (_open_keys)
			{
				return _open_keys.TryGetValue(hKey, out open_key) ? open_key.Key : null;
			}
		}

		/// <summary>
		/// Finds the key of a handle. A predefined hive handle names the hive in the view chosen by
		/// the WOW64 bits of <paramref name="sam"/>.
		/// </summary>
		private static WinError Lookup(IntPtr hKey, RegistrySam sam, out OpenKey open_key)
		{
			Int64 value = hKey.ToInt64();
			if (value >= (Int32)RegistryHive.ClassesRoot && value <= (Int32)RegistryHive.CurrentConfig)
			{
				open_key = new OpenKey();
				open_key.Hive = (RegistryHive)(Int32)value;
				open_key.Path = "";
				if ((sam & RegistrySam.Wow64_64Key) != 0)
					open_key.View = RegistryView.Registry64;
				else if ((sam & RegistrySam.Wow64_32Key) != 0)
					open_key.View = RegistryView.Registry32;
				else
					open_key.View = RegistryView.Default;
				return WinError.ERROR_SUCCESS;
			}

			lock (_open_keys)
			{
				if (_open_keys.TryGetValue(hKey, out open_key))
					return WinError.ERROR_SUCCESS;
			}
			return WinError.ERROR_INVALID_HANDLE;
		}

		private static IntPtr Add(RegistryKey key, RegistryHive hive, RegistryView view, String path)
		{
			OpenKey open_key = new OpenKey();
			open_key.Key = key;
			open_key.Hive = hive;
			open_key.View = view;
			open_key.Path = path;

			lock (_open_keys)
			{
				_last_handle += 4;
				IntPtr handle = new IntPtr(_last_handle);
				_open_keys.Add(handle, open_key);
				return handle;
			}
		}

		private static String Combine(String path, String subkey)
		{
			subkey = (subkey ?? "").Trim('\\');
			if (path == "")
				return subkey;
			return (subkey == "") ? path : path + "\\" + subkey;
		}

		/// <summary>
		/// Whether an exception is one RegistryKey throws for a registry error, rather than a fault
		/// of the program.
		/// </summary>
		private static Boolean IsRegistryError(Exception e)
		{
			return e is SecurityException || e is UnauthorizedAccessException || e is ObjectDisposedException ||
			       e is ArgumentException || e is IOException;
		}

		/// <summary>
		/// The Win32 error of a registry exception.
		/// </summary>
		private static WinError ToWinError(Exception e)
		{
			if (e is SecurityException || e is UnauthorizedAccessException)
				return WinError.ERROR_ACCESS_DENIED;
			if (e is ObjectDisposedException)
				return WinError.ERROR_INVALID_HANDLE;
			if (e is IOException)
			{
				// RegistryKey reports a Win32 error as an IOException whose HRESULT carries it
				// (0x8007xxxx).
				UInt32 hresult = unchecked((UInt32)e.HResult);
				return ((hresult & 0xFFFF0000) == 0x80070000) ? (WinError)(hresult & 0xFFFF) : WinError.ERROR_REGISTRY_IO_FAILED;
			}
			return WinError.ERROR_INVALID_PARAMETER;
		}

		private static class _internals
		{
			[DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
			public static extern Int32 RegQueryInfoKey(SafeRegistryHandle hKey, System.Text.StringBuilder lpClass, IntPtr lpcchClass,
				IntPtr lpReserved, IntPtr lpcSubKeys, IntPtr lpcbMaxSubKeyLen, IntPtr lpcbMaxClassLen, IntPtr lpcValues,
				IntPtr lpcbMaxValueNameLen, IntPtr lpcbMaxValueLen, IntPtr lpcbSecurityDescriptor, out System.Runtime.InteropServices.ComTypes.FILETIME lpftLastWriteTime);
		}
	}
}
