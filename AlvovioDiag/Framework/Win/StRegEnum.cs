namespace Alvovio.Diag.Framework.Win
{
	using System;

	using Alvovio.Diag.Framework.WinApi;

	using OsArchitecture = global::Alvovio.Diag.Framework.SdOs.OsArchitecture;

	/// <summary>
	///   Extension methods for <see cref="RegHive"/>, <see
	///   cref="RegValueKind"/> and <see cref="SystemView"/>.
	/// </summary>
	///
	public static class
	StRegEnum
	{
		//
		// Extension methods for RegHive.
		//

		// The inverse of ParseHive(hive,name)
		/// <summary>Gets the full name of the <see cref="RegHive"/>.</summary>
		///
		/// <remarks>
		///   Returns <c>HKEY_CURRENT_USER</c> for <c>RegHive.CurrentUser</c>.
		/// </remarks>
		///
		/// <returns>The name of the hive.</returns>
		///
		/// <example>
		///   <code>
		///     RegHive.LocalMachine.GetFullName()
		///   </code>
		/// </example>
		///
		/// <seealso cref="StRegEnum.GetShortName(RegHive)"/>

		public static string
		GetFullName (this RegHive hive)
		{
			// Any value outside the five predefined hives falls through to "Unknown" rather than
			// throwing, so callers can format unchecked values.
			switch (hive) {
			  case RegHive.ClassesRoot:
				return "HKEY_CLASSES_ROOT";

			  case RegHive.CurrentUser:
				return "HKEY_CURRENT_USER";

			  case RegHive.LocalMachine:
				return "HKEY_LOCAL_MACHINE";

			  case RegHive.Users:
				return "HKEY_USERS";

			  case RegHive.CurrentConfig:
				return "HKEY_CURRENT_CONFIG";

			  default:
				return "Unknown";
			}
		}

		/// <summary>
		///   Gets a short name for the <see cref="RegHive"/>.
		/// </summary>
		///
		/// <remarks>
		///   Returns <c>HKCU</c> for <c>RegHive.CurrentUser</c>.
		/// </remarks>
		///
		/// <returns>The name of the hive.</returns>
		///
		/// <example>
		///   <code>
		///     RegHive.LocalMachine.GetShortName()
		///   </code>
		/// </example>
		///
		/// <seealso cref="StRegEnum.GetFullName(RegHive)"/>

		public static string
		GetShortName (this RegHive hive)
		{
			// Same set of hives as GetFullName; keep both switches in step when a hive is added.
			switch (hive) {
			  case RegHive.ClassesRoot:
				return "HKCR";

			  case RegHive.CurrentUser:
				return "HKCU";

			  case RegHive.LocalMachine:
				return "HKLM";

			  case RegHive.Users:
				return "HKU";

			  case RegHive.CurrentConfig:
				return "HKCC";

			  default:
				return "Unknown";
			}
		}

		/// <summary>
		///   Validate a registry hive member.
		/// </summary>
		///
		/// <remarks>
		///   Returns <c>true</c> if the hive is valid.
		/// </remarks>
		///
		/// <returns>
		///   A Boolean flag indicating whether or not the hive is valid.
		/// </returns>
		///
		/// <example>
		///   <code>
		///     RegHive hive = RegHive.LocalMachine;
		///     if (hive.IsValid()) {
		///       using (RegKey key = RegKey.Open(hive, SystemView.Native)) {
		///         // Use hive
		///       }
		///     }
		///     else {
		///       // Error: unrecognized hive
		///     }
		///   </code>
		/// </example>

		public static Boolean
		IsValid (this RegHive hive)
		{
			// ToHandle relies on this list: only these members are turned into a handle.
			switch (hive) {
			  case RegHive.ClassesRoot:
			  case RegHive.CurrentUser:
			  case RegHive.LocalMachine:
			  case RegHive.Users:
			  case RegHive.CurrentConfig:
				return true;

			  default:
				return false;
			}
		}

		/// <summary>
		///   Parses a string and returns a hive enum.
		/// </summary>
		///
		/// <remarks>
		///   <para>
		///     Accepts both short and long hive names.
		///   </para>
		///   <para>
		///     Valid short names are <c>HKLM, HKCU, HKU, HKCR, HKCC</c>
		///   </para>
		///   <para>
		///     Valid long names are <c>HKEY_LOCAL_MACHINE, HKEY_CURRENT_USER,
		///     HKEY_USERS, HKEY_CLASSES_ROOT</c>, and <c>HKEY_CURRENT_CONFIG</c>.
		///   </para>
		/// </remarks>
		///
		/// <exception cref="ArgumentNullException">
		///   <paramref name="name"/> is <c>null</c>.
		/// </exception>
		///
		/// <exception cref="ArgumentException">
		///   The <paramref name="name"/> parameter does not name a valid hive.
		/// </exception>

		public static RegHive
		ParseHive (this RegHive hive, string name)
		{
			// The hive argument is ignored; it exists only so the method can be called as an
			// extension.
			if (name == null) {
				throw new ArgumentNullException("name");
			}

			// Lower-casing makes the match case-insensitive, so "HKLM" and "hklm" both succeed;
			// the error message shows the lowered form.
			name = name.ToLowerInvariant();

			// Short names     Official names

			if (name == "hklm" || name == "hkey_local_machine") {
				return RegHive.LocalMachine;
			}

			if (name == "hkcu" || name == "hkey_current_user") {
				return RegHive.CurrentUser;
			}

			if (name == "hku"  || name == "hkey_users") {
				return RegHive.Users;
			}

			if (name == "hkcr" || name == "hkey_classes_root") {
				return RegHive.ClassesRoot;
			}

			if (name == "hkcc" || name == "hkey_current_config") {
				return RegHive.CurrentConfig;
			}

			throw new ArgumentException("'" + name + "' is not a valid hive name.", "name");
		}

		/// <summary>
		///   Gets the predefined registry handle of the <see cref="RegHive"/>.
		/// </summary>
		///
		/// <returns>
		///   The handle of the hive, or <c>IntPtr.Zero</c> if the hive is not valid.
		/// </returns>

		public static IntPtr
		ToHandle (this RegHive hive)
		{
			if (!IsValid(hive)) {
				return IntPtr.Zero;
			}

			// The enum value is the predefined handle itself; the double cast sign-extends it so a
			// 64-bit process gets the same handle as a 32-bit one.
			return new IntPtr((Int32)(UInt32)hive);
		}


		//
		// Extension methods for RegValueKind.
		//


		/// <summary>
		///   Gets the representation of a <see cref="RegValueKind"/> for the Win32
		///   Registry API.
		/// </summary>
		///
		/// <remarks>
		///   Returns <c>REG_SZ</c> for <c>RegValueKind.String</c>.
		/// </remarks>
		///
		/// <example>
		///   <code>
		///     RegValueKind.String.GetApiName()
		///   </code>
		/// </example>

		public static String
		GetApiName (this RegValueKind kind)
		{
			// Kinds without a name here are shown as their raw number, so unknown registry types
			// still print.
			switch (kind)
			{
			  case RegValueKind.Unknown:
				return "REG_NONE";

			  case RegValueKind.String:
				return "REG_SZ";

			  case RegValueKind.ExpandString:
				return "REG_EXPAND_SZ";

			  case RegValueKind.Binary:
				return "REG_BINARY";

			  case RegValueKind.Dword:
				return "REG_DWORD";

			  case RegValueKind.DwordBigEndian:
				return "REG_DWORD_BIG_ENDIAN";

			  case RegValueKind.Link:
				return "REG_LINK";

			  case RegValueKind.MultiString:
				return "REG_MULTI_SZ";

			  case RegValueKind.ResourceList:
				return "REG_RESOURCE_LIST";

			  case RegValueKind.FullResourceDescriptor:
				return "REG_FULL_RESOURCE_DESCRIPTOR";

			  case RegValueKind.ResourceRequirementsList:
				return "REG_RESOURCE_REQUIREMENTS_LIST";

			  case RegValueKind.Qword:
				return "REG_QWORD";

			  default:
				return ((uint)kind).ToString();
			}
		}


		/// <summary>
		///   Gets the .NET type used to hold data of a <see cref="RegValueKind"/>.
		/// </summary>
		///
		/// <remarks>
		///   Returns <c>typeof(string)</c> for <c>RegValueKind.String</c>, and
		///   <c>typeof(byte[])</c> for kinds without a specific type.
		/// </remarks>
		///
		/// <example>
		///   <code>
		///     RegValueKind.String.GetDataType()
		///   </code>
		/// </example>

		public static Type
		GetDataType (this RegValueKind kind)
		{
			// Dword kinds map to int, not uint, so callers must cast when reading values above
			// Int32.MaxValue.
			switch (kind)
			{
			case RegValueKind.String:
			case RegValueKind.ExpandString:
			case RegValueKind.Link:
				return typeof(string);

			case RegValueKind.Dword:
			case RegValueKind.DwordBigEndian:
				return typeof(int);

			case RegValueKind.MultiString:
				return typeof(string[]);

			case RegValueKind.Qword:
				return typeof(long);

			default:
				return typeof(byte[]);
			}
		}

		/// <summary>
		///   Determines whether value of the specified <see cref="RegValueKind"/> is
		///   a <c>Dword</c> or a <c>Qword</c>.
		/// </summary>
		///
		/// <remarks>
		///   Returns <c>true</c> if long and in either big-endian or little-endian
		///   format.  Returns <c>false</c> if the value is not numeric.
		/// </remarks>
		///
		/// <param name="kind">
		///   The value kind to check.
		/// </param>

		public static Boolean
		IsNumeric (this RegValueKind kind)
		{
			// Only fixed-width integer kinds count; strings holding digits are not numeric.
			switch (kind)
			{
			  case RegValueKind.Dword:
			  case RegValueKind.DwordBigEndian:
			  case RegValueKind.Qword:
				return true;

			  default:
				return false;
			}
		}

		/// <summary>
		///   Determines whether the specified <see cref="System.Array"/>s are
		///   equal.
		/// </summary>
		///
		/// <remarks>
		///   The elements of the first argument are compared to the corresponding
		///   elements in the second.
		/// </remarks>
		///
		/// <param name="a">
		///   The first byte array.
		/// </param>
		///
		/// <param name="b">
		///   The second byte array.
		/// </param>

		public static Boolean
		DataEquals (this Byte[] a, Byte[] b)
		{
			// Two nulls, or the same array twice, compare equal; exactly one null compares
			// unequal.
			if (Object.ReferenceEquals(a, b))
				return true;

			if (a == null || b == null)
				return false;

			if (a.Length != b.Length)
				return false;

			for (Int32 pos = 0; pos < a.Length; pos++) {
				if (a[pos] != b[pos]) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Native and Single name one registry view each; other views return false and are rejected
		/// by TryOpen.
		/// </summary>
		public static Boolean
		IsSingle (this SystemView view)
		{
			return view == SystemView.Native || view == SystemView.Single;
		}

		/// <summary>
		/// True only for the native view on a 64-bit OS; a 32-bit OS has no separate 64-bit view.
		/// </summary>
		public static Boolean
		Is64Bit (this SystemView view)
		{
			return view == SystemView.Native &&
			       SdOs.Architecture == OsArchitecture.x64;
		}
	}
}
