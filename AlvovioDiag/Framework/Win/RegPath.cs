namespace Alvovio.Diag.Framework.Win
{
	using System;

	/// <summary>
	///   The path of a registry key: a hive and the key path below it.
	/// </summary>
	///
	/// <remarks>
	///   <para>
	///     <c>new RegPath(@"HKLM\Software\Example")</c> has the hive
	///     <c>RegHive.LocalMachine</c> and the key path <c>Software\Example</c>.
	///     The key path of the hive itself is the empty string.
	///   </para>
	///   <para>
	///     Registry names are case-insensitive, so <see cref="Hash"/> ignores case.
	///   </para>
	/// </remarks>
	public class
	RegPath
	{
		/// <summary>
		///   Parses a full path, the hive given by its short or long name
		///   (<c>HKLM\Software</c> or <c>HKEY_LOCAL_MACHINE\Software</c>).
		/// </summary>
		///
		/// <exception cref="ArgumentNullException">
		///   <paramref name="full_path"/> is <c>null</c>.
		/// </exception>
		///
		/// <exception cref="ArgumentException">
		///   The path does not start with a hive name.
		/// </exception>
		public
		RegPath (String full_path)
		{
			if (full_path == null)
				throw new ArgumentNullException("full_path");

			String trimmed = full_path.Trim().Trim('\\');
			Int32 separator = trimmed.IndexOf('\\');
			String hive_name = (separator < 0) ? trimmed : trimmed.Substring(0, separator);

			Hive = default(RegHive).ParseHive(hive_name);
			KeyPath = (separator < 0) ? "" : Normalize(trimmed.Substring(separator + 1));
		}

		public
		RegPath (RegHive hive, String key_path)
		{
			if (!hive.IsValid())
				throw new ArgumentException("'" + hive + "' is not a valid hive.", "hive");

			Hive = hive;
			KeyPath = Normalize(key_path);
		}

		/// <summary>
		///   The path of a key below <paramref name="parent"/>;
		///   <paramref name="relative_path"/> may name several levels (<c>A\B</c>).
		/// </summary>
		public
		RegPath (RegPath parent, String relative_path)
		{
			if (parent == null)
				throw new ArgumentNullException("parent");

			Hive = parent.Hive;
			String relative = Normalize(relative_path);
			if (parent.KeyPath == "")
				KeyPath = relative;
			else if (relative == "")
				KeyPath = parent.KeyPath;
			else
				KeyPath = parent.KeyPath + "\\" + relative;
		}

		/// <summary>Gets the hive of the key.</summary>
		public RegHive Hive { get; private set; }

		/// <summary>
		///   Gets the path of the key below the hive, without leading or trailing
		///   backslashes; empty for the hive itself.
		/// </summary>
		public String KeyPath { get; private set; }

		/// <summary>
		///   Gets the last component of the key path; empty for the hive itself.
		/// </summary>
		public String
		KeyName
		{
			get {
				Int32 separator = KeyPath.LastIndexOf('\\');
				return (separator < 0) ? KeyPath : KeyPath.Substring(separator + 1);
			}
		}

		/// <summary>
		///   Gets the name of the key, as <see cref="KeyName"/>; the hive itself is named by its
		///   full hive name (<c>HKEY_LOCAL_MACHINE</c>).
		/// </summary>
		public String
		Name
		{
			get {
				return IsHiveRoot ? Hive.GetFullName() : KeyName;
			}
		}

		/// <summary>Gets whether this is the path of the hive itself.</summary>
		public Boolean
		IsHiveRoot
		{
			get {
				return KeyPath == "";
			}
		}

		/// <summary>
		///   Gets the path of the parent key, or <c>null</c> for the hive itself.
		/// </summary>
		public RegPath
		Parent
		{
			get {
				if (IsHiveRoot)
					return null;

				Int32 separator = KeyPath.LastIndexOf('\\');
				return new RegPath(Hive, (separator < 0) ? "" : KeyPath.Substring(0, separator));
			}
		}

		/// <summary>
		///   Gets a 64-bit id of the path, the same for every spelling that differs only in case
		///   or in the form of the hive name.
		/// </summary>
		public Int64
		Hash
		{
			get {
				return SdGuid.Id(ToString().ToLowerInvariant());
			}
		}

		/// <summary>
		///   Returns the full path with the long hive name, e.g.
		///   <c>HKEY_LOCAL_MACHINE\Software\Example</c>.
		/// </summary>
		public override String
		ToString ()
		{
			return IsHiveRoot ? Hive.GetFullName() : Hive.GetFullName() + "\\" + KeyPath;
		}

		private static String
		Normalize (String key_path)
		{
			return (key_path == null) ? "" : key_path.Trim('\\');
		}
	}
}
