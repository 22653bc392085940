using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Framework.WinApi
{
	/// <summary>
	/// Process related functions: WOW64, token privileges, and starting programs in the
	/// non-elevated context of the logged-on user.
	/// </summary>
	/// <remarks>
	/// An elevated program (run as administrator under UAC) starts the programs of the
	/// *NonElevated functions with the token of the shell (explorer.exe), so they run as the user
	/// would have run them; a program that is not elevated starts them itself.
	/// </remarks>
	public static class Process
	{
		#region P/Invoke structures

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct STARTUPINFO
		{
			public Int32 cb;
			public String lpReserved;
			public String lpDesktop;
			public String lpTitle;
			public Int32 dwX;
			public Int32 dwY;
			public Int32 dwXSize;
			public Int32 dwYSize;
			public Int32 dwXCountChars;
			public Int32 dwYCountChars;
			public Int32 dwFillAttribute;
			public Int32 dwFlags;
			public Int16 wShowWindow;
			public Int16 cbReserved2;
			public IntPtr lpReserved2;
			public IntPtr hStdInput;
			public IntPtr hStdOutput;
			public IntPtr hStdError;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct PROCESS_INFORMATION
		{
			public IntPtr hProcess;
			public IntPtr hThread;
			public Int32 dwProcessId;
			public Int32 dwThreadId;
		}

		public enum SECURITY_IMPERSONATION_LEVEL
		{
			SecurityAnonymous = 0,
			SecurityIdentification = 1,
			SecurityImpersonation = 2,
			SecurityDelegation = 3
		}

		[Flags]
		public enum CreateProcessFlags : uint
		{
			CREATE_NO_WINDOW = 0x08000000
		}

		/// <summary>
		/// Privileges by their Windows names; the member name is the privilege name.
		/// </summary>
		public enum TokenPrivilege
		{
			SeShutdownPrivilege
		}

		#endregion

		#region P/Invoke functions

		[DllImport("kernel32.dll")]
		public static extern IntPtr GetCurrentProcess();

		/// <summary>
		/// True in <paramref name="Wow64Process"/> for a 32-bit process on a 64-bit OS.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool IsWow64Process(IntPtr hProcess, [MarshalAs(UnmanagedType.Bool)] ref bool Wow64Process);

		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool CreateProcessAsUser(IntPtr hToken, String lpApplicationName, String lpCommandLine,
			IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandles,
			CreateProcessFlags dwCreationFlags, IntPtr lpEnvironment, String lpCurrentDirectory,
			ref STARTUPINFO lpStartupInfo, ref PROCESS_INFORMATION lpProcessInformation);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern UInt32 WaitForSingleObject(IntPtr hHandle, UInt32 dwMilliseconds);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool CloseHandle(IntPtr hObject);

		private static class _internals
		{
			public const UInt32 TOKEN_ASSIGN_PRIMARY = 0x0001;
			public const UInt32 TOKEN_DUPLICATE = 0x0002;
			public const UInt32 TOKEN_QUERY = 0x0008;
			public const UInt32 TOKEN_ADJUST_PRIVILEGES = 0x0020;
			public const UInt32 TOKEN_ADJUST_DEFAULT = 0x0080;
			public const UInt32 TOKEN_ADJUST_SESSIONID = 0x0100;
			public const UInt32 PROCESS_QUERY_INFORMATION = 0x0400;
			public const UInt32 SE_PRIVILEGE_ENABLED = 0x0002;
			public const Int32 TokenPrimary = 1;
			public const Int32 STARTF_USESTDHANDLES = 0x0100;
			public const Int32 HANDLE_FLAG_INHERIT = 0x0001;
			public const UInt32 INFINITE = 0xFFFFFFFF;
			public const Int32 ERROR_NOT_ALL_ASSIGNED = 1300;

			[StructLayout(LayoutKind.Sequential, Pack = 4)]
			public struct TOKEN_PRIVILEGES
			{
				public UInt32 PrivilegeCount;
				public Int64 Luid;
				public UInt32 Attributes;
			}

			[StructLayout(LayoutKind.Sequential)]
			public struct SECURITY_ATTRIBUTES
			{
				public Int32 nLength;
				public IntPtr lpSecurityDescriptor;
				[MarshalAs(UnmanagedType.Bool)]
				public bool bInheritHandle;
			}

			[DllImport("advapi32.dll", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			public static extern bool OpenProcessToken(IntPtr ProcessHandle, UInt32 DesiredAccess, out IntPtr TokenHandle);

			[DllImport("advapi32.dll", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			public static extern bool DuplicateTokenEx(IntPtr hExistingToken, UInt32 dwDesiredAccess, IntPtr lpTokenAttributes,
				SECURITY_IMPERSONATION_LEVEL ImpersonationLevel, Int32 TokenType, out IntPtr phNewToken);

			[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
			[return: MarshalAs(UnmanagedType.Bool)]
			public static extern bool LookupPrivilegeValue(String lpSystemName, String lpName, out Int64 lpLuid);

			[DllImport("advapi32.dll", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			public static extern bool AdjustTokenPrivileges(IntPtr TokenHandle, [MarshalAs(UnmanagedType.Bool)] bool DisableAllPrivileges,
				ref TOKEN_PRIVILEGES NewState, UInt32 BufferLength, IntPtr PreviousState, IntPtr ReturnLength);

			[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
			[return: MarshalAs(UnmanagedType.Bool)]
			public static extern bool CreateProcessWithTokenW(IntPtr hToken, UInt32 dwLogonFlags, String lpApplicationName,
				StringBuilder lpCommandLine, CreateProcessFlags dwCreationFlags, IntPtr lpEnvironment, String lpCurrentDirectory,
				ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

			[DllImport("user32.dll")]
			public static extern IntPtr GetShellWindow();

			[DllImport("user32.dll", SetLastError = true)]
			public static extern UInt32 GetWindowThreadProcessId(IntPtr hWnd, out UInt32 lpdwProcessId);

			[DllImport("kernel32.dll", SetLastError = true)]
			public static extern IntPtr OpenProcess(UInt32 dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, UInt32 dwProcessId);

			[DllImport("kernel32.dll", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			public static extern bool CreatePipe(out IntPtr hReadPipe, out IntPtr hWritePipe, ref SECURITY_ATTRIBUTES lpPipeAttributes, UInt32 nSize);

			[DllImport("kernel32.dll", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			public static extern bool SetHandleInformation(IntPtr hObject, Int32 dwMask, Int32 dwFlags);
		}

		#endregion

		/// <summary>
		/// Enables a privilege in the token of this process.
		/// </summary>
		/// <returns>True if the privilege is enabled; false if the process does not hold it.</returns>
		public static bool AddTokenPrivilege(TokenPrivilege privilege)
		{
			IntPtr token;
			if (!_internals.OpenProcessToken(GetCurrentProcess(), _internals.TOKEN_ADJUST_PRIVILEGES | _internals.TOKEN_QUERY, out token))
				return false;

			try
			{
				_internals.TOKEN_PRIVILEGES state = new _internals.TOKEN_PRIVILEGES();
				state.PrivilegeCount = 1;
				state.Attributes = _internals.SE_PRIVILEGE_ENABLED;
				if (!_internals.LookupPrivilegeValue(null, privilege.ToString(), out state.Luid))
					return false;

				// AdjustTokenPrivileges succeeds even when the privilege is not held; the last error
				// then is ERROR_NOT_ALL_ASSIGNED.
				return _internals.AdjustTokenPrivileges(token, false, ref state, 0, IntPtr.Zero, IntPtr.Zero)
				    && Marshal.GetLastWin32Error() != _internals.ERROR_NOT_ALL_ASSIGNED;
			}
			finally
			{
				CloseHandle(token);
			}
		}

		/// <summary>
		/// Gets a primary token of this process at the given impersonation level, for
		/// <see cref="CreateProcessAsUser"/>. The caller closes it with <see cref="CloseHandle"/>.
		/// </summary>
		public static bool ChangeSecurity(SECURITY_IMPERSONATION_LEVEL level, ref IntPtr hToken)
		{
			IntPtr token;
			const UInt32 access = _internals.TOKEN_ASSIGN_PRIMARY | _internals.TOKEN_DUPLICATE | _internals.TOKEN_QUERY |
			                      _internals.TOKEN_ADJUST_DEFAULT | _internals.TOKEN_ADJUST_SESSIONID;
			if (!_internals.OpenProcessToken(GetCurrentProcess(), access, out token))
				return false;

			try
			{
				return _internals.DuplicateTokenEx(token, access, IntPtr.Zero, level, _internals.TokenPrimary, out hToken);
			}
			finally
			{
				CloseHandle(token);
			}
		}

		/// <summary>
		/// Opens a file, folder or URL with its associated program, or starts a program with
		/// <paramref name="args"/>, as the non-elevated user.
		/// </summary>
		/// <returns>False if it could not be started.</returns>
		public static bool LaunchNonElevated(String file, String args = null)
		{
			try
			{
				if (!IsElevated())
					return Start(file, args, null);

				// A file that is not a program is opened by explorer, which opens it with its
				// associated program.
				String command_line = IsProgram(file) ? Quote(file) + (String.IsNullOrEmpty(args) ? "" : " " + args)
				                                      : "explorer.exe " + Quote(file);
				String output;
				return StartWithShellToken(command_line, null, false, out output) || Start(file, args, null);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Runs a console program as the non-elevated user and waits for it to end.
		/// </summary>
		/// <param name="working_dir">The directory to run in; null for the current one.</param>
		/// <returns>What the program wrote to its standard output, or null if it could not be run.</returns>
		public static String RunNonElevated(String exe, String[] args, String working_dir)
		{
			String command_line = Quote(exe) + (FileSystem.QuoteForCommandLine(args) ?? "");

			try
			{
				String output;
				if (IsElevated() && StartWithShellToken(command_line, working_dir, true, out output))
					return output;

				var start_info = new System.Diagnostics.ProcessStartInfo(exe, FileSystem.QuoteForCommandLine(args) ?? "");
				start_info.UseShellExecute = false;
				start_info.CreateNoWindow = true;
				start_info.RedirectStandardOutput = true;
				if (working_dir != null)
					start_info.WorkingDirectory = working_dir;

				using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(start_info))
				{
					output = process.StandardOutput.ReadToEnd();
					process.WaitForExit();
					return output;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Opens a file or URL with its associated program. In the native view a 32-bit program
		/// on a 64-bit OS reads the path without WOW64 file system redirection.
		/// </summary>
		/// <returns>False if nothing was started.</returns>
		public static bool LaunchFileOrURL(String file_or_url, SystemView view)
		{
			using (new DisableWow64(view.Is64Bit()))
			{
				return Start(file_or_url, null, null);
			}
		}

		/// <summary>
		/// Whether this process runs elevated, with the administrators group enabled in its token.
		/// </summary>
		private static bool IsElevated()
		{
			try
			{
				return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static bool Start(String file, String args, String working_dir)
		{
			var start_info = new System.Diagnostics.ProcessStartInfo(file, args ?? "");
			start_info.UseShellExecute = true;
			if (working_dir != null)
				start_info.WorkingDirectory = working_dir;

			using (System.Diagnostics.Process.Start(start_info))
			{
				return true;
			}
		}

		/// <summary>
		/// Starts a command line with the token of the shell, optionally reading its standard
		/// output until it ends.
		/// </summary>
		/// <returns>False if there is no shell or its token cannot be used.</returns>
		private static bool StartWithShellToken(String command_line, String working_dir, bool capture_output, out String output)
		{
			output = null;

			UInt32 shell_pid;
			IntPtr shell_window = _internals.GetShellWindow();
			if (shell_window == IntPtr.Zero || _internals.GetWindowThreadProcessId(shell_window, out shell_pid) == 0)
				return false;

			IntPtr shell_process = _internals.OpenProcess(_internals.PROCESS_QUERY_INFORMATION, false, shell_pid);
			if (shell_process == IntPtr.Zero)
				return false;

			IntPtr shell_token = IntPtr.Zero;
			IntPtr token = IntPtr.Zero;
			IntPtr read_pipe = IntPtr.Zero;
			IntPtr write_pipe = IntPtr.Zero;
			try
			{
				if (!_internals.OpenProcessToken(shell_process, _internals.TOKEN_DUPLICATE, out shell_token))
					return false;

				const UInt32 access = _internals.TOKEN_ASSIGN_PRIMARY | _internals.TOKEN_DUPLICATE | _internals.TOKEN_QUERY |
				                      _internals.TOKEN_ADJUST_DEFAULT | _internals.TOKEN_ADJUST_SESSIONID;
				if (!_internals.DuplicateTokenEx(shell_token, access, IntPtr.Zero, SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation,
				                                 _internals.TokenPrimary, out token))
					return false;

				STARTUPINFO startup = new STARTUPINFO();
				startup.cb = Marshal.SizeOf(startup);

				if (capture_output)
				{
					// The write end goes to the program as its standard output; this process keeps
					// the read end.
					_internals.SECURITY_ATTRIBUTES attributes = new _internals.SECURITY_ATTRIBUTES();
					attributes.nLength = Marshal.SizeOf(attributes);
					attributes.bInheritHandle = true;
					if (!_internals.CreatePipe(out read_pipe, out write_pipe, ref attributes, 0))
						return false;
					_internals.SetHandleInformation(read_pipe, _internals.HANDLE_FLAG_INHERIT, 0);

					startup.dwFlags = _internals.STARTF_USESTDHANDLES;
					startup.hStdOutput = write_pipe;
					startup.hStdError = write_pipe;
				}

				PROCESS_INFORMATION info;
				if (!_internals.CreateProcessWithTokenW(token, 0, null, new StringBuilder(command_line),
				                                        capture_output ? CreateProcessFlags.CREATE_NO_WINDOW : 0,
				                                        IntPtr.Zero, working_dir, ref startup, out info))
					return false;

				CloseHandle(info.hThread);
				try
				{
					if (capture_output)
					{
						// The pipe ends when the program has closed it and this process has closed
						// its copy of the write end.
						CloseHandle(write_pipe);
						write_pipe = IntPtr.Zero;
						using (var stream = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(read_pipe, true), FileAccess.Read))
						using (var reader = new StreamReader(stream, Encoding.Default))
						{
							read_pipe = IntPtr.Zero;
							output = reader.ReadToEnd();
						}
						WaitForSingleObject(info.hProcess, _internals.INFINITE);
					}
				}
				finally
				{
					CloseHandle(info.hProcess);
				}
				return true;
			}
			finally
			{
				if (write_pipe != IntPtr.Zero) CloseHandle(write_pipe);
				if (read_pipe != IntPtr.Zero) CloseHandle(read_pipe);
				if (token != IntPtr.Zero) CloseHandle(token);
				if (shell_token != IntPtr.Zero) CloseHandle(shell_token);
				CloseHandle(shell_process);
			}
		}

		private static bool IsProgram(String file)
		{
			String extension = System.IO.Path.GetExtension(file ?? "").ToLowerInvariant();
			return extension == ".exe" || extension == ".com" || extension == ".bat" || extension == ".cmd";
		}

		private static String Quote(String s)
		{
			return (s.IndexOf(' ') >= 0 && !s.StartsWith("\"")) ? "\"" + s + "\"" : s;
		}
	}
}
