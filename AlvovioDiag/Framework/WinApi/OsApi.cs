using System;
using System.Runtime.InteropServices;

namespace Alvovio.Diag.Framework.WinApi
{
	/// <summary>
	/// Operating system functions of user32 and kernel32: shutdown, system metrics and the OS
	/// version.
	/// </summary>
	public static class OsApi
	{
		/// <summary>
		/// EWX_* values of ExitWindowsEx.
		/// </summary>
		[Flags]
		public enum ExitWindowsAction : uint
		{
			Reboot = 0x00000002
		}

		/// <summary>
		/// SHTDN_REASON_* values of ExitWindowsEx, recorded in the system event log.
		/// </summary>
		[Flags]
		public enum ExitWindowsReason : uint
		{
			/// <summary>
			/// SHTDN_REASON_FLAG_PLANNED | SHTDN_REASON_MAJOR_OPERATINGSYSTEM | SHTDN_REASON_MINOR_SECURITYFIX.
			/// </summary>
			PlannedOSSecurityFix = 0x80000000 | 0x00020000 | 0x00000012
		}

		/// <summary>
		/// VER_PLATFORM_* values of OSVERSIONINFOEX.dwPlatformId.
		/// </summary>
		public enum PlatformId : int
		{
			Nt = 2
		}

		/// <summary>
		/// VER_SUITE_* bits of OSVERSIONINFOEX.wSuiteMask.
		/// </summary>
		[Flags]
		public enum VersionSuites : ushort
		{
			TerminalServices = 0x0010,
			SingleUserTS = 0x0100
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct OSVERSIONINFOEX
		{
			public Int32 dwOSVersionInfoSize;
			public Int32 dwMajorVersion;
			public Int32 dwMinorVersion;
			public Int32 dwBuildNumber;
			public PlatformId dwPlatformId;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public String szCSDVersion;
			public UInt16 wServicePackMajor;
			public UInt16 wServicePackMinor;
			public UInt16 wSuiteMask;
			public Byte wProductType;
			public Byte wReserved;

			/// <summary>
			/// With <paramref name="set_size"/> the size member is filled in, as GetVersionEx needs.
			/// </summary>
			public OSVERSIONINFOEX(bool set_size)
				: this()
			{
				if (set_size)
					dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
			}
		}

		/// <summary>
		/// The calling process needs the shutdown privilege enabled for a reboot.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ExitWindowsEx(ExitWindowsAction uFlags, ExitWindowsReason dwReason);

		[DllImport("user32.dll")]
		public static extern Int32 GetSystemMetrics(Int32 nIndex);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);
	}
}
