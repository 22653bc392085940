namespace Alvovio.Diag.Framework.Win
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

	using Alvovio.Diag;
	using Alvovio.Diag.Framework.WinApi;

	/// <summary>
	///   Provides write access to the Windows Registry.
	/// </summary>
	///
	/// <remarks>
	///   <para>
	///     The <see cref="WritableRegKey"/> class represents a Windows Registry Key
	///     opened for writing. The access granted depends on the desired access
	///     specified with the <see cref="WritableRegKey.Open(RegPath, SystemView, WritableRegKey.DesiredAccess, Boolean)"/>
	///     method; keys returned by <see cref="WritableRegKey.CreateSubkey(String)"/>
	///     have full access.
	///   </para>
	/// </remarks>
	///
	/// <example>
	///   <code>
	///     using (WritableRegKey key = WritableRegKey.Open(RegHive.CurrentUser, "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer", SystemView.Native)) {
	///       if (key != null) {
	///         key.SetValue("ExampleValue", 1u);
	///       }
	///     }
	///   </code>
	/// </example>

	public class
	WritableRegKey : RegKey
	{
		/// <summary>
		///   The permissions being requested for a key.
		/// </summary>
		///
		/// <remarks>
		///   The value is passed to the <see cref="WritableRegKey.Open(RegPath, SystemView, WritableRegKey.DesiredAccess, Boolean)"/>
		///   method to select what an application wants to do on a key.
		/// </remarks>
		///
		/// <seealso cref="WritableRegKey.Open(RegHive, String, SystemView, WritableRegKey.DesiredAccess, Boolean)"/>
		/// <seealso cref="WritableRegKey.Open(String, SystemView, WritableRegKey.DesiredAccess, Boolean)"/>
		/// <seealso cref="WritableRegKey.Open(RegPath, SystemView, WritableRegKey.DesiredAccess, Boolean)"/>
		///
		[Flags]
		public enum
		DesiredAccess
		{
			/// <summary>
			/// Values are Win32 key access masks; Write and Full are unions of the smaller rights,
			/// so HasFlag tests on them hold.
			/// </summary>
			CreateValue		= 0x0000002 | 0x0000001,   // SET_VALUE | QUERY_VALUE
			CreateSubkey	= 0x0000020 | 0x0000008 | 0x0000004,   // CREATE_LINK | ENUMERATE_SUB_KEYS | CREATE_SUB_KEY
			Delete			= 0x0010000,
			SetPermissions	= 0x0060000,
			SetOwner		= 0x00A0000,
			Write			= 0x0000020 | 0x0000008 | 0x0000004 | 0x0000002 | 0x0000001, // CREATE_LINK | ENUMERATE_SUB_KEYS | CREATE_SUB_KEY | SET_VALUE | QUERY_VALUE
			Full			= 0x00F0000 | 0x0000020 | 0x0000008 | 0x0000004 | 0x0000002 | 0x0000001,	// STANDARD_RIGHTS_REQUIRED | CREATE_LINK | ENUMERATE_SUB_KEYS | CREATE_SUB_KEY | SET_VALUE | QUERY_VALUE
			SetValue		= CreateValue,
			CreateSubKey	= CreateSubkey
		}


		/// <summary>
		///   Initializes a new instance of the WritableRegKey class.
		/// </summary>
		///
		internal
		WritableRegKey (IntPtr hkey, RegPath path, SystemView apparent_view,
		                SystemView actual_view)
			: base (hkey, path, apparent_view, actual_view)
		{
			// Do nothing.
		}


		/// <summary>
		///   Opens a registry key for writing.
		/// </summary>
		///
		/// <remarks>
		///   <para>
		///     If the key cannot be opened and <paramref name="create_if_not_exist"/> is
		///     <c>true</c>, the key and any missing parent keys are created.
		///   </para>
		///   <para>
		///     After obtaining write access to a registry key, it can be written to using the <see
		///     cref="SetValue(RegValue)"/>, <see cref="DeleteValue(String)"/>, and/or <see
		///     cref="CreateSubkey(String)"/> methods.
		///   </para>
		/// </remarks>
		///
		/// <example>
		///   <code>
		///     using (WritableRegKey key = WritableRegKey.Open(RegHive.CurrentUser, "Software\\Example", SystemView.Native, WritableRegKey.DesiredAccess.Full, true)) {
		///       if (key != null) {
		///         using (WritableRegKey subkey = key.CreateSubkey("Settings")) {
		///           subkey.SetValue("Count", 1u);
		///         }
		///         key.DeleteSubkey("Settings");
		///       }
		///     }
		///   </code>
		/// </example>
		///
		/// <exception cref="ArgumentNullException">
		///   <paramref name="path"/> is <c>null</c>.
		/// </exception>
		///
		/// <exception cref="ArgumentException">
		///   <see cref="RegPath.KeyPath"/> property is empty.
		/// </exception>

		public static WritableRegKey
		Open (RegHive         hive, String key_path, SystemView view,
			  WritableRegKey.DesiredAccess access = WritableRegKey.DesiredAccess.Full,
		      Boolean create_if_not_exist = false)
		{
			return Open(new RegPath(hive, key_path), view, access, create_if_not_exist);
		}

		public static WritableRegKey
		Open (String full_path, SystemView view,
			  WritableRegKey.DesiredAccess access = WritableRegKey.DesiredAccess.Full,
		      Boolean create_if_not_exist = false)
		{
			return Open(new RegPath(full_path), view, access, create_if_not_exist);
		}

		public static WritableRegKey
		Open (RegPath path, SystemView view,
		      WritableRegKey.DesiredAccess access = WritableRegKey.DesiredAccess.Full,
		      Boolean create_if_not_exist = false)
		{
			if (path == null)
				throw new ArgumentNullException("path");
			// The bare hive cannot be opened for writing through this path, since the parent walk
			// below needs a key name.
			if (path.KeyPath == "")
				throw new ArgumentException("Key path cannot be empty.  Use RegKey.Open() instead.", "path");

			using (RegKey root = RegKey.Open(path.Hive, view))
			{
				WritableRegKey key = root.OpenSubkeyForWriting(path.KeyPath, access);
				// A null key with create_if_not_exist false means the key is missing or access was
				// refused; callers must check for null.
				if (key != null || !create_if_not_exist)
					return key;

				// We don't have WRITE access to the key we're interested in - it may not exist
				// To create a key some of the parents may need to be created as well.
				Stack<String> unopened_keys = new Stack<String>();
				WritableRegKey parent_key = null;
				// Walks upward until some ancestor opens with CreateSubkey rights, remembering
				// every name passed; the stack pops them back nearest-first.
				while (parent_key == null && path.KeyPath != "")
				{
					unopened_keys.Push(path.KeyName);
					path = path.Parent;
					parent_key = root.OpenSubkeyForWriting(path.KeyPath, WritableRegKey.DesiredAccess.CreateSubkey);
				}

				// No ancestor up to the hive root could be opened for creation, so nothing is
				// created.
				if (parent_key == null)
					return null;

				key = null;
				while (unopened_keys.Count > 0)
				{
					// Each intermediate handle is closed as soon as its child exists, so only the
					// final key stays open and is returned.
					key = parent_key.CreateSubkey(unopened_keys.Pop());
					parent_key.Close();
					parent_key = key;
				}

				return key;
			}
		}

		public static Boolean
		TryOpen (RegPath path, SystemView view, WritableRegKey.DesiredAccess access, out WritableRegKey key)
		{
			key = null;
			if (path == null)
				return false;
			if (path.KeyPath == "")
				return false;
			// Rejects views other than Native or Single without throwing, unlike Open.
			if (!view.IsSingle())
				return false;
			if (!path.Hive.IsValid())
				return false;

			using (RegKey root = RegKey.Open(path.Hive, view))
			{
				return root.TryOpenSubkeyForWriting(path.KeyPath, access, out key);
			}
		}


		/// <summary>
		///   Creates a specified subkey, or opens it if it already exists.
		/// </summary>
		///
		/// <remarks>
		///   The subkey is opened with full access.
		/// </remarks>
		///
		/// <example>
		///   <code>
		///     using (WritableRegKey key = WritableRegKey.Open(RegPath.Parse("HKCU\\Software\\Example"), SystemView.Native)) {
		///       using (WritableRegKey subkey = key.CreateSubkey("Settings")) {
		///         subkey.SetValue("Name", "value");
		///       }
		///     }
		///   </code>
		/// </example>
		///
		/// <exception cref="ArgumentException">
		///   <paramref name="name"/> is empty or contains a backslash.
		/// </exception>
		///
		/// <exception cref="Win32Exception">
		///   The subkey could not be created.
		/// </exception>

		public WritableRegKey
		CreateSubkey (String name)
		{
			AssertOpen();

			// Only a single path component is accepted; nested paths go through Open with
			// create_if_not_exist.
			if (String.IsNullOrEmpty(name) || name.Contains("\\"))
				throw new ArgumentException("Invalid subkey name: " + name, "name");

			WritableRegKey key;
			WinError result;

			if (!TryCreateSubkey(name, out key, out result))
				throw new Win32Exception((Int32)result);

			return key;
		}

		public Boolean
		TryCreateSubkey (String name, out WritableRegKey key)
		{
			key = null;

			if (m_hkey == IntPtr.Zero)
				return false;

			if (String.IsNullOrEmpty(name) || name.Contains("\\"))
				return false;

			WinError result;
			return TryCreateSubkey(name, out key, out result);
		}

		private Boolean TryCreateSubkey (String name, out WritableRegKey key, out WinError result)
		{
			IntPtr newkey = IntPtr.Zero;

			// The new subkey always gets full access, whatever access the parent was opened with.
			result = Registry.RegCreateKeyEx(m_hkey, name, (Registry.RegistrySam)DesiredAccess.Full, out newkey);
			if (result != WinError.ERROR_SUCCESS)
			{
				key = null;
				return false;
			}
			else
			{
				// Keeps the parent's apparent and actual views so the child reads and writes the
				// same registry view.
				key = new WritableRegKey(newkey, new RegPath(Path, name), View, m_view);
				return true;
			}
		}

		public static WritableRegKey
		CreateKey (RegHive hive, String key_path, SystemView view)
		{
			return CreateKey(new RegPath(hive, key_path), view);
		}

		public static WritableRegKey
		CreateKey (String full_path, SystemView view)
		{
			return CreateKey(new RegPath(full_path), view);
		}

		public static WritableRegKey
		CreateKey (RegPath path, SystemView view)
		{
			if (path == null)
				throw new ArgumentNullException("path");

			if (path.KeyPath == "")
				throw new ArgumentException("Key path cannot be empty.", "path");

			// Open returns null if the parent is missing; then null is returned and no parents
			// are created.
			using (WritableRegKey parent = Open(path.Parent, view, WritableRegKey.DesiredAccess.CreateSubkey)) {
				return parent == null ? null : parent.CreateSubkey(path.KeyName);
			}
		}


		/// <summary>
		///   Deletes the current key from the registry.
		/// </summary>
		///
		/// <remarks>
		///   Using any method on the registry key after it has been deleted throws
		///   an exception.
		/// </remarks>
		///
		/// <exception cref="Exception">
		///   The key has subkeys.
		/// </exception>

		public bool DeleteSelf ()
		{
			AssertOpen();

			// Only empty keys are deleted; a tree must be removed leaf-first by the caller.
			if (SubkeyNames.Count > 0)
				throw new Exception("Attempt to delete non-empty key");

			// A zero status from NtDeleteKey means success; the handle is closed only then, so a
			// failed delete leaves the key usable.
			if (Registry.NtDeleteKey(m_hkey) == IntPtr.Zero) {
				Close();
				return true;
			}

			return false;
		}

		public Boolean
		DeleteSubkey (String name)
		{
			AssertOpen();

			WritableRegKey key = OpenSubkeyForWriting(name, DesiredAccess.Delete);
			if (key == null)
				return false;
			return key.DeleteSelf();
		}

		public static Boolean
		DeleteKey (RegHive hive, String key_path, SystemView view)
		{
			return DeleteKey(new RegPath(hive, key_path), view);
		}

		public static Boolean
		DeleteKey (String full_path, SystemView view)
		{
			return DeleteKey(new RegPath(full_path), view);
		}

		public static Boolean
		DeleteKey (RegPath path, SystemView view)
		{
			if (path == null)
				throw new ArgumentNullException("path");

			if (path.KeyPath == "")
				throw new ArgumentException("Key path cannot be empty.", "path");

			using (var key = Open(path, view, WritableRegKey.DesiredAccess.Delete)) {
				return key != null && key.DeleteSelf();
			}
		}


		/// <summary>
		///   Sets the specified value of the current key.
		/// </summary>
		///
		/// <example>
		///   <code>
		///     using (WritableRegKey key = WritableRegKey.Open(RegPath.Parse("HKCU\\Software\\Example"), SystemView.Native, WritableRegKey.DesiredAccess.CreateValue)) {
		///       key.SetValue(new RegString("InstallationPath", @"C:\Program Files\Example"));
		///     }
		///   </code>
		/// </example>
		///
		/// <param name="value">
		///   The value to set.
		///
		///   The <see cref="RegValue.Kind"/> of this value determines the type in
		///   which the value is stored.
		/// </param>
		///
		/// <exception cref="Win32Exception">
		///   The value could not be set.
		/// </exception>

		public void
		SetValue (RegValue value)
		{
			AssertOpen();

			WinError result = Registry.RegSetValueEx(m_hkey, value.Name, value.Kind, value.Data);
			if (result != WinError.ERROR_SUCCESS)
				throw new Win32Exception((Int32)result);
		}

		public void SetValue (String name, UInt32 value) { SetValue(new RegDword(name, value)); }
		public void SetValue (String name, UInt64 value) { SetValue(new RegQword(name, value)); }
		public void SetValue (String name, String value) { SetValue(new RegString(name, value)); }

		public Boolean
		TrySetValue (RegValue value)
		{
			AssertOpen();
			return (Registry.RegSetValueEx(m_hkey, value.Name, value.Kind, value.Data) == WinError.ERROR_SUCCESS);
		}

		public Boolean TrySetValue (String name, UInt32 value) { return TrySetValue(new RegDword(name, value)); }
		public Boolean TrySetValue (String name, UInt64 value) { return TrySetValue(new RegQword(name, value)); }
		public Boolean TrySetValue (String name, String value) { return TrySetValue(new RegString(name, value)); }

		public static void
		SetValue (RegHive hive, String key_path, RegValue value, SystemView view)
		{
			SetValue(new RegPath(hive, key_path), value, view);
		}

		public static void
		SetValue (String full_path, RegValue value, SystemView view)
		{
			SetValue(new RegPath(full_path), value, view);
		}

		public static void
		SetValue (RegPath path, RegValue value, SystemView view)
		{
			// Missing keys along the path are created before the value is written.
			using (var key = Open(path, view, WritableRegKey.DesiredAccess.CreateValue, true)) {
				key.SetValue(value);
			}
		}

		public static Boolean
		TrySetValue (RegHive hive, String key_path, RegValue value, SystemView view)
		{
			return TrySetValue(new RegPath(hive, key_path), value, view);
		}

		public static Boolean
		TrySetValue (String full_path, RegValue value, SystemView view)
		{
			return TrySetValue(new RegPath(full_path), value, view);
		}

		public static Boolean
		TrySetValue (RegPath path, RegValue value, SystemView view)
		{
			WritableRegKey key;

			// Unlike SetValue, the Try form never creates missing keys.
			if (TryOpen(path, view, WritableRegKey.DesiredAccess.CreateValue, out key)) {
				using (key) {
					return key.TrySetValue(value);
				}
			}

			return false;
		}


		/// <summary>
		///   Deletes the specified value from this key.
		/// </summary>
		///
		/// <exception cref="Win32Exception">
		///   The value does not exist or could not be deleted.
		/// </exception>

		public void
		DeleteValue (String name)
		{
			AssertOpen();

			WinError result = Registry.RegDeleteValue(m_hkey, name);
			if (result != WinError.ERROR_SUCCESS)
				throw new Win32Exception((Int32)result);
		}

		public Boolean
		TryDeleteValue (String name)
		{
			if (m_hkey == IntPtr.Zero)
				return false;

			return (Registry.RegDeleteValue(m_hkey, name) == WinError.ERROR_SUCCESS);
		}

		public static void
		DeleteValue (RegHive hive, String key_path, String value_name, SystemView view)
		{
			DeleteValue(new RegPath(hive, key_path), value_name, view);
		}

		public static void
		DeleteValue (String full_path, String value_name, SystemView view)
		{
			DeleteValue(new RegPath(full_path), value_name, view);
		}

		public static void
		DeleteValue (RegPath path, String value_name, SystemView view)
		{
			using (var key = Open(path, view, WritableRegKey.DesiredAccess.Full)) {
				if (key == null)
					throw new Win32Exception((Int32)WinError.ERROR_FILE_NOT_FOUND);
				key.DeleteValue(value_name);
			}
		}

		public static Boolean
		TryDeleteValue (RegHive hive, String key_path, String value_name, SystemView view)
		{
			return TryDeleteValue(new RegPath(hive, key_path), value_name, view);
		}

		public static Boolean
		TryDeleteValue (String full_path, String value_name, SystemView view)
		{
			return TryDeleteValue(new RegPath(full_path), value_name, view);
		}

		public static Boolean
		TryDeleteValue (RegPath path, String value_name, SystemView view)
		{
			WritableRegKey key;

			if (!TryOpen(path, view, WritableRegKey.DesiredAccess.Write, out key))
				return false;

			using (key) {
				return key.TryDeleteValue(value_name);
			}
		}
	}
}
