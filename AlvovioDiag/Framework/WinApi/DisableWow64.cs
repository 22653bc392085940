using System;
using System.Runtime.InteropServices;

namespace Alvovio.Diag.Framework.WinApi
{
	/// <summary>
	/// Turns WOW64 file system redirection off for the current thread until disposed:
	/// <c>using (new DisableWow64(true)) { ... }</c>.
	/// </summary>
	/// <remarks>
	/// Only a 32-bit process on a 64-bit OS is redirected (System32 to SysWOW64), so elsewhere
	/// nothing is changed.
	/// </remarks>
	public sealed class DisableWow64 : IDisposable
	{
		private IntPtr _old_value = IntPtr.Zero;
		private bool _disabled = false;

		public DisableWow64(bool disable)
		{
			if (disable && IntPtr.Size == 4 && Win.SdOs.Architecture == SdOs.OsArchitecture.x64)
				_disabled = Wow64DisableWow64FsRedirection(out _old_value);
		}

		/// <summary>
		/// Turns redirection back on, if this object turned it off.
		/// </summary>
		public void Dispose()
		{
			if (_disabled)
			{
				Wow64RevertWow64FsRedirection(_old_value);
				_disabled = false;
			}
		}

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool Wow64DisableWow64FsRedirection(out IntPtr OldValue);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool Wow64RevertWow64FsRedirection(IntPtr OldValue);
	}
}
