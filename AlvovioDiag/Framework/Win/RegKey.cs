namespace Alvovio.Diag.Framework.Win
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Runtime.InteropServices.ComTypes;
	using System.Text;

	using Alvovio.Diag.Framework.WinApi;

	using OsArchitecture = global::Alvovio.Diag.Framework.SdOs.OsArchitecture;
	using RegistryKey = Microsoft.Win32.RegistryKey;
	using RegistryValueKind = Microsoft.Win32.RegistryValueKind;
	using RegistryValueOptions = Microsoft.Win32.RegistryValueOptions;

	/// <summary>
	///   Provides read access to the Windows Registry.
	/// </summary>
	///
	/// <remarks>
	///   <para>
	///     A <see cref="RegKey"/> is an open registry key in one registry view:
	///     <see cref="SystemView.Native"/> or <see cref="SystemView.Wow64"/> (the 32-bit view of
	///     a 64-bit OS).  A 32-bit OS has a single view; a key asked for in the Wow64 view there
	///     is opened in the native view, and <see cref="View"/> still tells the view asked for.
	///   </para>
	///   <para>
	///     Keys are closed by <see cref="Close"/> or <see cref="Dispose"/>; a key nobody closes is
	///     closed when it is collected.
	///   </para>
	/// </remarks>
	///
	/// <example>
	///   <code>
	///     using (RegKey key = RegKey.Open(@"HKLM\Software\Microsoft\Windows\CurrentVersion", SystemView.Native)) {
	///       if (key != null) {
	///         String dir = key.GetStringValue("ProgramFilesDir", "");
	///       }
	///     }
	///   </code>
	/// </example>

	public class
	RegKey : IDisposable
	{
		/// <summary>
		///   The handle of the key, as used by <see cref="Registry"/>; zero once closed.
		/// </summary>
		protected IntPtr		m_hkey;

		/// <summary>
		///   The view the key was actually opened in.
		/// </summary>
		protected SystemView	m_view;


		protected internal
		RegKey (IntPtr hkey, RegPath path, SystemView apparent_view, SystemView actual_view)
		{
			m_hkey = hkey;
			m_view = actual_view;
			Path = path;
			View = apparent_view;
		}

		~RegKey ()
		{
			Close();
		}


		/// <summary>Gets the path of the key, hive included.</summary>
		public RegPath Path { get; private set; }

		/// <summary>Gets the view the key was asked for in.</summary>
		public SystemView View { get; private set; }

		/// <summary>Gets the name of the key, without its parent keys.</summary>
		public String
		Name
		{
			get {
				return Path.Name;
			}
		}

		/// <summary>
		///   Gets the time the key was last written, or <c>DateTime.MinValue</c> when it cannot be
		///   read.
		/// </summary>
		public DateTime
		LastModifiedTime
		{
			get {
				AssertOpen();
				try {
					FILETIME time;
					if (Registry.RegQueryInfoKey(m_hkey, out time) == WinError.ERROR_SUCCESS) {
						return time.ToDateTime();
					}
				}
				catch (Exception) {
					// The time is not known here, e.g. without advapi32.
				}
				return DateTime.MinValue;
			}
		}

		/// <summary>Gets the names of the subkeys.</summary>
		public ICollection<String>
		SubkeyNames
		{
			get {
				return new List<String>(Key.GetSubKeyNames());
			}
		}

		/// <summary>
		///   Opens the subkeys for reading, one at a time; subkeys that cannot be opened are left
		///   out.
		/// </summary>
		public IEnumerable<RegKey>
		Subkeys
		{
			get {
				foreach (String name in SubkeyNames) {
					IntPtr hkey;
					if (Registry.RegOpenKeyEx(m_hkey, name, Registry.RegistrySam.Read, out hkey) == WinError.ERROR_SUCCESS) {
						yield return new RegKey(hkey, new RegPath(Path, name), View, m_view);
					}
				}
			}
		}

		/// <summary>Gets the values of the key.</summary>
		public IEnumerable<RegValue>
		Values
		{
			get {
				foreach (String name in Key.GetValueNames()) {
					RegValue value;
					if (TryGetValue(name, out value)) {
						yield return value;
					}
				}
			}
		}


		/// <summary>
		///   Opens a hive for reading.
		/// </summary>
		///
		/// <exception cref="ArgumentException">
		///   The hive is not valid, or the view is not a single view (<see cref="StRegEnum.IsSingle"/>).
		/// </exception>
		///
		/// <exception cref="Win32Exception">
		///   The hive could not be opened.
		/// </exception>

		public static RegKey
		Open (RegHive hive, SystemView view)
		{
			if (!hive.IsValid())
				throw new ArgumentException("'" + hive + "' is not a valid hive.", "hive");
			if (!view.IsSingle())
				throw new ArgumentException("A key is opened in the Native or the Wow64 view.", "view");

			// A 32-bit OS has only its native view.
			SystemView actual_view = (SdOs.Architecture == OsArchitecture.x86) ? SystemView.Native : view;

			Registry.RegistrySam sam = Registry.RegistrySam.Read;
			if (SdOs.Architecture != OsArchitecture.x86)
				sam |= (actual_view == SystemView.Native) ? Registry.RegistrySam.Wow64_64Key : Registry.RegistrySam.Wow64_32Key;

			IntPtr hkey;
			WinError result = Registry.RegOpenKeyEx(hive.ToHandle(), null, sam, out hkey);
			if (result != WinError.ERROR_SUCCESS)
				throw new Win32Exception((Int32)result);

			return new RegKey(hkey, new RegPath(hive, ""), view, actual_view);
		}

		/// <summary>
		///   Opens a key for reading, e.g. <c>HKLM\Software\Example</c>.
		/// </summary>
		///
		/// <returns>The key, or <c>null</c> if it does not exist.</returns>

		public static RegKey
		Open (String full_path, SystemView view)
		{
			return Open(new RegPath(full_path), view);
		}

		public static RegKey
		Open (RegPath path, SystemView view)
		{
			if (path == null)
				throw new ArgumentNullException("path");

			RegKey root = Open(path.Hive, view);
			if (path.IsHiveRoot)
				return root;

			using (root) {
				return root.OpenSubkey(path.KeyPath);
			}
		}

		/// <summary>
		///   Opens a hive for reading without throwing.
		/// </summary>

		public static Boolean
		TryOpen (RegHive hive, SystemView view, out RegKey key)
		{
			key = null;
			if (!hive.IsValid() || !view.IsSingle())
				return false;

			try {
				key = Open(hive, view);
				return true;
			}
			catch (Win32Exception) {
				return false;
			}
		}

		/// <summary>
		///   Reads a value of a key given by its full path.
		/// </summary>
		///
		/// <returns>
		///   <c>false</c> if the key or the value does not exist or cannot be read.
		/// </returns>

		public static Boolean
		TryGetValue (String full_path, String value_name, SystemView view, out RegValue value)
		{
			value = null;
			try {
				using (RegKey key = Open(full_path, view)) {
					return key != null && key.TryGetValue(value_name, out value);
				}
			}
			catch (Win32Exception) {
				return false;
			}
		}


		/// <summary>
		///   Opens a subkey for reading; <paramref name="path"/> may name several levels.
		/// </summary>
		///
		/// <returns>The subkey, or <c>null</c> if it does not exist.</returns>
		///
		/// <exception cref="Win32Exception">
		///   The subkey exists but could not be opened.
		/// </exception>

		public RegKey
		OpenSubkey (String path)
		{
			AssertOpen();

			IntPtr hkey;
			WinError result = Registry.RegOpenKeyEx(m_hkey, path, Registry.RegistrySam.Read, out hkey);
			if (result == WinError.ERROR_FILE_NOT_FOUND)
				return null;
			if (result != WinError.ERROR_SUCCESS)
				throw new Win32Exception((Int32)result);

			return new RegKey(hkey, new RegPath(Path, path), View, m_view);
		}

		/// <summary>
		///   Opens a subkey with the given access; an empty <paramref name="path"/> opens this key
		///   again.
		/// </summary>
		///
		/// <returns>
		///   The key, or <c>null</c> if it does not exist or the access was refused.
		/// </returns>

		public WritableRegKey
		OpenSubkeyForWriting (String path, WritableRegKey.DesiredAccess access)
		{
			WritableRegKey key;
			TryOpenSubkeyForWriting(path, access, out key);
			return key;
		}

		public Boolean
		TryOpenSubkeyForWriting (String path, WritableRegKey.DesiredAccess access, out WritableRegKey key)
		{
			key = null;
			if (m_hkey == IntPtr.Zero)
				return false;

			IntPtr hkey;
			if (Registry.RegOpenKeyEx(m_hkey, path, (Registry.RegistrySam)access, out hkey) != WinError.ERROR_SUCCESS)
				return false;

			key = new WritableRegKey(hkey, new RegPath(Path, path), View, m_view);
			return true;
		}


		/// <summary>
		///   Reads a value of this key; the empty name reads the default value.
		/// </summary>
		///
		/// <returns><c>false</c> if the value does not exist.</returns>

		public Boolean
		TryGetValue (String name, out RegValue value)
		{
			value = null;

			RegistryKey key = Key;
			Object data = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
			if (data == null)
				return false;

			switch (key.GetValueKind(name)) {
			  case RegistryValueKind.String:
				value = new RegValue(name, RegValueKind.String, RegValue.EncodeString((String)data));
				break;

			  case RegistryValueKind.ExpandString:
				value = new RegValue(name, RegValueKind.ExpandString, RegValue.EncodeString((String)data));
				break;

			  case RegistryValueKind.MultiString:
				// Each string ends with a null, and an empty string ends the list.
				value = new RegValue(name, RegValueKind.MultiString, Encoding.Unicode.GetBytes(String.Concat(Array.ConvertAll((String[])data, s => s + "\0")) + "\0"));
				break;

			  case RegistryValueKind.DWord:
				value = new RegValue(name, RegValueKind.Dword, BitConverter.GetBytes(Convert.ToInt32(data)));
				break;

			  case RegistryValueKind.QWord:
				value = new RegValue(name, RegValueKind.Qword, BitConverter.GetBytes(Convert.ToInt64(data)));
				break;

			  case RegistryValueKind.Binary:
				value = new RegValue(name, RegValueKind.Binary, (Byte[])data);
				break;

			  default:
				// Types RegistryKey does not name come as raw bytes.
				value = new RegValue(name, RegValueKind.Unknown, data as Byte[]);
				break;
			}

			return true;
		}

		/// <summary>
		///   Reads a value as text (<see cref="RegValue.ToString"/>), or returns
		///   <paramref name="default_value"/> if the value does not exist.
		/// </summary>

		public String
		GetStringValue (String name, String default_value)
		{
			RegValue value;
			return TryGetValue(name, out value) ? value.ToString() : default_value;
		}

		/// <summary>
		///   Reads a value as a flag: a number is <c>true</c> when it is not zero, text when it is
		///   <c>true</c> or a number other than zero.  Returns <paramref name="default_value"/> if
		///   the value does not exist or is neither.
		/// </summary>

		public Boolean
		GetBoolValue (String name, Boolean default_value)
		{
			RegValue value;
			if (!TryGetValue(name, out value))
				return default_value;

			Object data = value.GetValue();
			if (value.Kind.IsNumeric())
				return Convert.ToInt64(data) != 0;

			String text = data as String;
			if (text != null) {
				Boolean flag;
				Int64 number;
				if (Boolean.TryParse(text.Trim(), out flag))
					return flag;
				if (Int64.TryParse(text.Trim(), out number))
					return number != 0;
			}

			return default_value;
		}


		/// <summary>
		///   Closes the key; closing a closed key does nothing.
		/// </summary>

		public void
		Close ()
		{
			if (m_hkey != IntPtr.Zero) {
				Registry.RegCloseKey(m_hkey);
				m_hkey = IntPtr.Zero;
			}
			GC.SuppressFinalize(this);
		}

		public void
		Dispose ()
		{
			Close();
		}

		/// <exception cref="ObjectDisposedException">
		///   The key has been closed.
		/// </exception>

		protected void
		AssertOpen ()
		{
			if (m_hkey == IntPtr.Zero)
				throw new ObjectDisposedException(Path.ToString(), "The registry key is closed.");
		}

		/// <summary>
		///   The RegistryKey of the open key.
		/// </summary>

		private RegistryKey
		Key
		{
			get {
				AssertOpen();
				return Registry.GetKey(m_hkey);
			}
		}
	}
}
