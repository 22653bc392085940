using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;

using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework.WinApi
{
	/// <summary>
	/// Service manager queries that ServiceController does not offer: the full configuration and
	/// the process status of one service.
	/// </summary>
	public static class Service
	{
		/// <summary>
		/// Layout of the native QUERY_SERVICE_CONFIG. dwStartType keeps the native values 0 to 4,
		/// which ServiceTbl.ServiceStartMode names one for one.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct QUERY_SERVICE_CONFIG
		{
			public uint dwServiceType;
			public ServiceTbl.ServiceStartMode dwStartType;
			public uint dwErrorControl;
			public string lpBinaryPathName;
			public string lpLoadOrderGroup;
			public int dwTagId;
			public string lpDependencies;
			public string lpServiceStartName;
			public string lpDisplayName;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SERVICE_STATUS_PROCESS
		{
			public uint dwServiceType;
			public uint dwCurrentState;
			public uint dwControlsAccepted;
			public uint dwWin32ExitCode;
			public uint dwServiceSpecificExitCode;
			public uint dwCheckPoint;
			public uint dwWaitHint;
			public uint dwProcessId;
			public uint dwServiceFlags;
		}

		/// <summary>
		/// Reads the configuration of the service. Opening the service handle throws
		/// InvalidOperationException when the service cannot be opened; a failed query throws
		/// Win32Exception.
		/// </summary>
		public static QUERY_SERVICE_CONFIG GetConfig(ServiceController service)
		{
			SafeHandle handle = service.ServiceHandle;
			uint needed;
			// The first call only asks for the buffer size.
			QueryServiceConfig(handle, IntPtr.Zero, 0, out needed);
			if (needed == 0)
				throw new Win32Exception(Marshal.GetLastWin32Error());
			IntPtr buffer = Marshal.AllocHGlobal((int)needed);
			try
			{
				if (!QueryServiceConfig(handle, buffer, needed, out needed))
					throw new Win32Exception(Marshal.GetLastWin32Error());
				// The strings are copied out before the buffer is freed.
				return (QUERY_SERVICE_CONFIG)Marshal.PtrToStructure(buffer, typeof(QUERY_SERVICE_CONFIG));
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}

		/// <summary>
		/// Reads the status of the service with its process id and exit codes. Throws like
		/// GetConfig.
		/// </summary>
		public static SERVICE_STATUS_PROCESS GetProcessStatus(ServiceController service)
		{
			SafeHandle handle = service.ServiceHandle;
			int size = Marshal.SizeOf(typeof(SERVICE_STATUS_PROCESS));
			IntPtr buffer = Marshal.AllocHGlobal(size);
			try
			{
				uint needed;
				if (!QueryServiceStatusEx(handle, SC_STATUS_PROCESS_INFO, buffer, (uint)size, out needed))
					throw new Win32Exception(Marshal.GetLastWin32Error());
				return (SERVICE_STATUS_PROCESS)Marshal.PtrToStructure(buffer, typeof(SERVICE_STATUS_PROCESS));
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}

		private const int SC_STATUS_PROCESS_INFO = 0;

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool QueryServiceConfig(SafeHandle hService, IntPtr lpServiceConfig, uint cbBufSize, out uint pcbBytesNeeded);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool QueryServiceStatusEx(SafeHandle hService, int InfoLevel, IntPtr lpBuffer, uint cbBufSize, out uint pcbBytesNeeded);
	}
}
