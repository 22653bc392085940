using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;

namespace Alvovio.Diag.Framework.WinApi
{
	/// <summary>
	/// One handle a process holds open: its value, the kind of object and the object's name.
	/// </summary>
	public class OpenedObjectInfo
	{
		/// <summary>
		/// Kernel object types, named as the kernel names them. Types not listed are Unknown.
		/// </summary>
		public enum ObjectType
		{
			Unknown = 0,
			File,
			Directory,
			Key,
			Event,
			Mutant,
			Semaphore,
			Section,
			Process,
			Thread,
			Token,
			Job,
			Timer,
			IoCompletion,
			SymbolicLink,
			ALPC_Port,
			Desktop,
			WindowStation,
			EtwRegistration,
			TpWorkerFactory,
			WaitCompletionPacket,
			IRTimer
		}

		public long HandleID { get; private set; }
		public string Name { get; private set; }
		public ObjectType Type { get; private set; }
		public int OwnerID { get; private set; }

		/// <summary>
		/// Milliseconds allowed for reading one object name. Asking the name of some pipes blocks
		/// for ever, so such a name is left empty.
		/// </summary>
		private const int NameQueryTimeout = 200;

		/// <summary>
		/// Lists the handles the process holds. Throws Win32Exception when the process cannot be
		/// opened or the system handle table cannot be read.
		/// </summary>
		public static List<OpenedObjectInfo> GetObjectsOpenedBy(int processId)
		{
			List<OpenedObjectInfo> objects = new List<OpenedObjectInfo>();
			IntPtr process = OpenProcess(PROCESS_DUP_HANDLE, false, processId);
			if (process == IntPtr.Zero)
				throw new Win32Exception(Marshal.GetLastWin32Error());
			try
			{
				foreach (long handle in GetProcessHandles(processId))
				{
					IntPtr copy;
					if (!DuplicateHandle(process, new IntPtr(handle), GetCurrentProcess(), out copy, 0, false, DUPLICATE_SAME_ACCESS))
						continue;
					try
					{
						OpenedObjectInfo info = new OpenedObjectInfo();
						info.HandleID = handle;
						info.OwnerID = processId;
						info.Type = ParseType(QueryObjectString(copy, ObjectTypeInformation));
						info.Name = QueryNameWithTimeout(copy);
						objects.Add(info);
					}
					finally
					{
						CloseHandle(copy);
					}
				}
			}
			finally
			{
				CloseHandle(process);
			}
			return objects;
		}

		/// <summary>
		/// Reads the system handle table and keeps the handle values owned by the process.
		/// </summary>
		private static List<long> GetProcessHandles(int processId)
		{
			List<long> handles = new List<long>();
			int size = 0x10000;
			IntPtr buffer = Marshal.AllocHGlobal(size);
			try
			{
				int needed;
				int status;
				// The table grows while it is read, so the buffer is enlarged until it fits.
				while ((status = NtQuerySystemInformation(SystemExtendedHandleInformation, buffer, size, out needed)) == STATUS_INFO_LENGTH_MISMATCH)
				{
					size = Math.Max(size * 2, needed + 0x1000);
					Marshal.FreeHGlobal(buffer);
					buffer = Marshal.AllocHGlobal(size);
				}
				if (status != 0)
					throw new Win32Exception(RtlNtStatusToDosError(status));

				// SYSTEM_HANDLE_INFORMATION_EX: a count and a reserved pointer-sized value, then
				// entries of Object, UniqueProcessId and HandleValue (pointer-sized each),
				// GrantedAccess, two USHORTs, HandleAttributes and a reserved ULONG.
				int ptr = IntPtr.Size;
				long count = ptr == 8 ? Marshal.ReadInt64(buffer) : Marshal.ReadInt32(buffer);
				int entrySize = 3 * ptr + 16;
				long entries = buffer.ToInt64() + 2 * ptr;
				for (long i = 0; i < count; i++)
				{
					IntPtr entry = new IntPtr(entries + i * entrySize);
					long owner = ptr == 8 ? Marshal.ReadInt64(entry, ptr) : Marshal.ReadInt32(entry, ptr);
					if (owner != processId)
						continue;
					handles.Add(ptr == 8 ? Marshal.ReadInt64(entry, 2 * ptr) : Marshal.ReadInt32(entry, 2 * ptr));
				}
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
			return handles;
		}

		private static ObjectType ParseType(string typeName)
		{
			if (!string.IsNullOrEmpty(typeName))
			{
				foreach (ObjectType type in Enum.GetValues(typeof(ObjectType)))
				{
					if (string.Equals(type.ToString(), typeName, StringComparison.OrdinalIgnoreCase))
						return type;
				}
			}
			return ObjectType.Unknown;
		}

		private static string QueryNameWithTimeout(IntPtr handle)
		{
			string name = string.Empty;
			Thread query = new Thread(delegate() { name = QueryObjectString(handle, ObjectNameInformation); });
			query.IsBackground = true;
			query.Start();
			if (!query.Join(NameQueryTimeout))
				return string.Empty;
			return name ?? string.Empty;
		}

		/// <summary>
		/// Both the name and the type information start with a UNICODE_STRING, so the same read
		/// serves both.
		/// </summary>
		private static string QueryObjectString(IntPtr handle, int infoClass)
		{
			int size = 0x1000;
			IntPtr buffer = Marshal.AllocHGlobal(size);
			try
			{
				int needed;
				int status = NtQueryObject(handle, infoClass, buffer, size, out needed);
				if (status == STATUS_INFO_LENGTH_MISMATCH || status == STATUS_BUFFER_OVERFLOW)
				{
					Marshal.FreeHGlobal(buffer);
					size = needed;
					buffer = Marshal.AllocHGlobal(size);
					status = NtQueryObject(handle, infoClass, buffer, size, out needed);
				}
				if (status != 0)
					return null;
				ushort length = (ushort)Marshal.ReadInt16(buffer);
				IntPtr text = Marshal.ReadIntPtr(buffer, IntPtr.Size);
				if (length == 0 || text == IntPtr.Zero)
					return string.Empty;
				return Marshal.PtrToStringUni(text, length / 2);
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}

		private const int SystemExtendedHandleInformation = 64;
		private const int ObjectNameInformation = 1;
		private const int ObjectTypeInformation = 2;
		private const int STATUS_INFO_LENGTH_MISMATCH = unchecked((int)0xC0000004);
		private const int STATUS_BUFFER_OVERFLOW = unchecked((int)0x80000005);
		private const int PROCESS_DUP_HANDLE = 0x0040;
		private const int DUPLICATE_SAME_ACCESS = 0x0002;

		[DllImport("ntdll.dll")]
		private static extern int NtQuerySystemInformation(int SystemInformationClass, IntPtr SystemInformation, int SystemInformationLength, out int ReturnLength);

		[DllImport("ntdll.dll")]
		private static extern int NtQueryObject(IntPtr Handle, int ObjectInformationClass, IntPtr ObjectInformation, int ObjectInformationLength, out int ReturnLength);

		[DllImport("ntdll.dll")]
		private static extern int RtlNtStatusToDosError(int Status);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern IntPtr OpenProcess(int dwDesiredAccess, bool bInheritHandle, int dwProcessId);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool DuplicateHandle(IntPtr hSourceProcessHandle, IntPtr hSourceHandle, IntPtr hTargetProcessHandle,
			out IntPtr lpTargetHandle, int dwDesiredAccess, bool bInheritHandle, int dwOptions);

		[DllImport("kernel32.dll")]
		private static extern IntPtr GetCurrentProcess();

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool CloseHandle(IntPtr hObject);
	}
}
