namespace Alvovio.Diag.Framework.Win
{
	using System;
	using System.ComponentModel;
	using System.Globalization;

	/// <summary>
	///   Converts hive names such as <c>HKLM</c> or <c>HKEY_LOCAL_MACHINE</c> to a
	///   <see cref="RegHive"/>, e.g. for hive attributes in script XAML.
	/// </summary>
	///
	/// <remarks>
	///   Text that is not a hive name is read as a member name (<c>LocalMachine</c>), as the
	///   default enum converter would.
	/// </remarks>
	public class
	RegHiveConverter : EnumConverter
	{
		public
		RegHiveConverter ()
			: base (typeof(RegHive))
		{
		}

		public override Object
		ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, Object value)
		{
			String name = value as String;
			if (name != null) {
				try {
					return default(RegHive).ParseHive(name.Trim());
				}
				catch (ArgumentException) {
					// Not a hive name; fall back to the member names.
				}
			}

			return base.ConvertFrom(context, culture, value);
		}
	}
}
