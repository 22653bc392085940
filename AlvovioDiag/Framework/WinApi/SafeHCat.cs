using System;
using System.Runtime.InteropServices;

using Microsoft.Win32.SafeHandles;

namespace Alvovio.Diag.Framework.WinApi
{
	/// <summary>
	/// A catalog administrator context (HCATADMIN) from CryptCATAdminAcquireContext, released with
	/// CryptCATAdminReleaseContext.
	/// </summary>
	public sealed class SafeHCatAdmin : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeHCatAdmin(IntPtr hCatAdmin, bool ownsHandle)
			: base(ownsHandle)
		{
			SetHandle(hCatAdmin);
		}

		protected override bool ReleaseHandle()
		{
			return CryptCATAdminReleaseContext(handle, 0);
		}

		[DllImport("wintrust.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool CryptCATAdminReleaseContext(IntPtr hCatAdmin, Int32 dwFlags);
	}

	/// <summary>
	/// A catalog context (HCATINFO) from CryptCATAdminEnumCatalogFromHash; it is released against
	/// the administrator context it came from, which must still be open.
	/// </summary>
	public sealed class SafeHCatInfo : SafeHandleZeroOrMinusOneIsInvalid
	{
		private readonly IntPtr _cat_admin;

		public SafeHCatInfo(IntPtr hCatAdmin, IntPtr hCatInfo, bool ownsHandle)
			: base(ownsHandle)
		{
			_cat_admin = hCatAdmin;
			SetHandle(hCatInfo);
		}

		protected override bool ReleaseHandle()
		{
			return CryptCATAdminReleaseCatalogContext(_cat_admin, handle, 0);
		}

		[DllImport("wintrust.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool CryptCATAdminReleaseCatalogContext(IntPtr hCatAdmin, IntPtr hCatInfo, Int32 dwFlags);
	}
}
