namespace Alvovio.Diag.Framework.Win
{
	using System;

	/// <summary>
	///   Win32 constants of winnt.h that have no managed counterpart.
	/// </summary>
	public static class
	Winx
	{
		//
		// Registry value types (REG_*), as stored with each registry value.
		//

		public const UInt32 REG_SZ							= 1;
		public const UInt32 REG_EXPAND_SZ					= 2;
		public const UInt32 REG_BINARY						= 3;
		public const UInt32 REG_DWORD						= 4;
		public const UInt32 REG_DWORD_BIG_ENDIAN			= 5;
		public const UInt32 REG_LINK						= 6;
		public const UInt32 REG_MULTI_SZ					= 7;
		public const UInt32 REG_RESOURCE_LIST				= 8;
		public const UInt32 REG_FULL_RESOURCE_DESCRIPTOR	= 9;
		public const UInt32 REG_RESOURCE_REQUIREMENTS_LIST	= 10;
		public const UInt32 REG_QWORD						= 11;
	}
}
