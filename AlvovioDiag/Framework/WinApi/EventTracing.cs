using System;
using System.Runtime.InteropServices;

using Alvovio.Diag.Framework.Win;


namespace Alvovio.Diag.Framework.WinApi
{
	/// <summary>
	/// Static class that exposes event tracing related functionality
	/// </summary>
	public static class EventTracing
	{
		/// <summary>
		/// This private overload takes the raw pointer. The public one passes Properties through
		/// its IntPtr conversion.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
		private static extern WinError StartTrace(ref UInt64 SessionHandle, string SessionName, IntPtr Properties);

		/// <summary>
		/// On success, SessionHandle receives the handle used by EnableTrace and by the
		/// handle-based ControlTrace.
		/// </summary>
		public static WinError StartTrace(ref UInt64 SessionHandle, string SessionName, Properties Properties)
		{ return StartTrace(ref SessionHandle, SessionName, (IntPtr)Properties); }



		/// <summary>
		/// There is no SetLastError here, so the only outcome is the returned WinError.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
		public static extern WinError EnableTrace(Boolean Enable, UInt32 EnableFlag, TraceLevel EnableLevel, ref Guid ControlGuid, UInt64 SessionHandle);

		/// <summary>
		/// Enables the provider with flag 0xFFFF (all low 16 bits set) at level Information, which
		/// has value 4.
		/// </summary>
		public static WinError EnableTrace(Guid guid, UInt64 session_handle)
		{ return EnableTrace(true, (uint)0xFFFF, TraceLevel.Information, ref guid, session_handle); }

		/// <summary>
		/// Disabling passes zero flags and level None. The guid and handle must be the ones used to
		/// enable.
		/// </summary>
		public static WinError DisableTrace(Guid guid, UInt64 session_handle)
		{ return EnableTrace(false, (uint)0, TraceLevel.None, ref guid, session_handle); }




		[DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
		private static extern WinError ControlTrace(UInt64 SessionHandle, string SessionName, IntPtr Properties, TraceControl ControlCode);

		/// <summary>
		/// Addresses the session by handle, so the name is passed as null.
		/// </summary>
		public static WinError ControlTrace(UInt64 SessionHandle, Properties Properties, TraceControl ControlCode)
		{ return ControlTrace(SessionHandle, null, (IntPtr)Properties, ControlCode); }

		/// <summary>
		/// Addresses the session by name, so the handle is passed as 0.
		/// </summary>
		public static WinError ControlTrace(string SessionName, Properties Properties, TraceControl ControlCode)
		{ return ControlTrace(0, SessionName, (IntPtr)Properties, ControlCode); }



		#region public enumeration TraceLevel : int

		/// <summary>
		/// Trace Level
		/// </summary>
		public enum TraceLevel
		{
			/// <summary>
			/// The implicit values 0 to 5 are passed as the native level, so the order must not
			/// change.
			/// </summary>
			None,
			Critical,
			Error,
			Warning,
			Information,
			Verbose
		}
		#endregion
		#region public enumeration ClockSource : uint

		/// <summary>
		/// Clock Source
		/// </summary>
		public enum ClockSource : uint
		{
			/// <summary>
			/// Stored in Wnode.ClientContext to choose the clock used for event timestamps.
			/// </summary>
			QueryPerformanceCounter = 1,
			SystemTime = 2,
			CpuCycleCounter = 3
		}
		#endregion
		#region public enumeration WNodeFlags : uint

		/// <summary>
		/// WNode Flags
		/// </summary>
		[Flags]
		public enum WNodeFlags : uint
		{
			/// <summary>
			/// The WNODE_HEADER.Guid member contains a valid GUID.
			/// You must specify a GUID in a session properties structure.
			/// </summary>
			TracedGuid = 0x00020000
		}
		#endregion
		#region public enumeration TraceEnableFlags : int

		/// <summary>
		/// The kernel trace events to capture.
		/// </summary>
		[Flags]
		public enum TraceEnableFlags : int
		{
			Process = 0x00000001,
			Thread = 0x00000002,
			ImageLoad = 0x00000004,
			ProcessCounters = 0x00000008,
			CSwitch = 0x00000010,
			DPC = 0x00000020,
			Interrupt = 0x00000040,
			SystemCall = 0x00000080,
			DiskIO = 0x00000100,
			DiskFileIO = 0x00000200,
			DiskIoInit = 0x00000400,
			Dispatcher = 0x00000800,
			MemoryPageFaults = 0x00001000,
			MemoryHardFaults = 0x00002000,
			VirtualAlloc = 0x00004000,
			TcpIp = 0x00010000,
			Registry = 0x00020000,
			ALPC = 0x00100000,
			SplitIO = 0x00200000,
			Driver = 0x00800000,
			Profile = 0x01000000,
			FileIO = 0x02000000,
			FileIOInit = 0x04000000
		}
		#endregion
		#region public enumeration LoggingMode : uint

		/// <summary>
		/// The logging mode.
		/// </summary>
		[Flags]
		public enum LoggingMode : uint
		{
			/// <summary>
			/// No logging mode set.
			/// </summary>
			None = 0x00000000,

			/// <summary>
			/// Indicates a sequential log file.
			/// </summary>
			Sequential = 0x00000001,

			/// <summary>
			/// Indicates a circular log file.
			/// </summary>			
			Circular = 0x00000002,

			/// <summary>
			/// Appends the log file.
			/// </summary>			
			Append = 0x00000004,

			/// <summary>
			/// Starts a new log file each time the lpLogFileName member buffer is modified.
			/// </summary>			
			NewFile = 0x00000008,

			/// <summary>
			/// The number of buffers requested as specified in the MinimumBuffers member is allocated when tracing starts.
			/// When this given is not set, the MinimumBuffers member specifies the minimum number of buffers to allocate.
			/// </summary>			
			Preallocate = 0x00000020,

			/// <summary>
			/// No members of the session security descriptor can be modified.
			/// The security will not allow the session modification by the controller or consumer.
			/// </summary>			
			SecureMode = 0x00000080,

			/// <summary>
			/// Real-time mode.
			/// </summary>
			RealTimeMode = 0x00000100,

			/// <summary>
			/// Buffering mode.
			/// </summary>
			BufferingMode = 0x00000400,

			/// <summary>
			/// Includes a header providing the name of the computer and the system time zone in each log file when used with the EVENT_TRACE_FILE_MODE_SEQUENTIAL mode.
			/// With circular log files, the system does not add any extra event records to the log file.
			/// </summary>			
			PrivateLoggerMode = 0x00000800,

			/// <summary>
			/// Indicates that the value of the MaximumFileSize member specifies kilobytes as the units of measure for the circular log file size.
			/// </summary>			
			UseKBytesForSize = 0x00002000,

			/// <summary>
			/// Sequence numbers for real-time events are unique across all event trace sessions on a computer that specify this given.
			/// This ensures global ordering of events from multiple loggers that run concurrently across multiple sessions.Note that the system can still get event order if the clock is shared across loggers.
			/// </summary>			
			UseGlobalSequence = 0x00004000,

			/// <summary>
			/// This is the default options where sequence numbers are unique only for the current logging session.
			/// Use this member when you are concerned about multiple sessions overflowing the sequence number global counter on busy systems.Note that the system can still get event order if the clock is shared across loggers.
			/// </summary>			
			UseLocalSequence = 0x00008000,

			/// <summary>
			/// Read the contents of the log file as if it were a real-time log file.
			/// </summary>			
			RelogMode = 0x00010000,

			/// <summary>
			/// Provider GUIDs are specific to the process that registered them.
			/// Consequently, if the consumer and provider are in different processes, the consumer cannot specify the provider GUID;
			/// tracing does not return the provider's events to the consumer.
			/// For private sessions, set this given to restrict the search for providers to the consumer's process.
			/// </summary>			
			PrivateInProc = 0x00020000,

			/// <summary>
			/// Circular logger only.
			/// This member has the same effect as EVENT_TRACE_NO_PER_PROCESSOR_BUFFERING.
			/// </summary>			
			UsePagedMemory = 0x01000000,

			/// <summary>
			/// Buffer queues are not separated based on the processor under which tracing is executing.
			/// Instead, a global buffer queue is used under which all trace events are logged.
			/// This is the default.
			/// Note that this member cannot be used in conjunction with EVENT_TRACE_ADD_HEADER_MODE.
			/// </summary>			
			NoPerProcessorBuffering = 0x10000000,
		}
		#endregion
		#region public enumeration TraceControl : int

		/// <summary>
		/// Elements that can be modified in an Event Tracing session
		/// </summary>
		public enum TraceControl : int
		{
			// Query information about an existing session.
			// This ControlCode is not supported on Windows 2000 Professional
			// or Windows 2000 Server.
			Query = 0,

			// Stop an existing session.
			Stop = 1,

			// Update an existing session.
			Update = 2,

			// Flush the buffers of an existing session to a log file.
			// This is supported only on Windows XP and later versions.
			Flush = 3,

			STOP_TRACE = Stop,
		}
		#endregion
		#region public class Properties

		/// <summary>
		/// Event tracing property structure
		/// </summary>
		public class Properties : VariableLengthStructure<Properties.EVENT_TRACE_PROPERTIES>
		{
			/// <summary>
			/// The sequential layout must follow the native field order. LoggerThreadId is
			/// pointer-sized, so the two name offsets after it sit at different positions on 32-bit
			/// and 64-bit.
			/// </summary>
			[StructLayout(LayoutKind.Sequential)]
			public struct EVENT_TRACE_PROPERTIES
			{
				public WNODE_HEADER Wnode;
				public UInt32 BufferSize;
				public UInt32 MinimumBuffers;
				public UInt32 MaximumBuffers;
				public UInt32 MaximumFileSize;
				public LoggingMode LogFileMode;
				public UInt32 FlushTimer;
				public TraceEnableFlags EnableFlags;
				public Int32 AgeLimit;
				public UInt32 NumberOfBuffers;
				public UInt32 FreeBuffers;
				public UInt32 EventsLost;
				public UInt32 BuffersWritten;
				public UInt32 LogBuffersLost;
				public UInt32 RealTimeBuffersLost;
				public IntPtr LoggerThreadId;
				public UInt32 LogFileNameOffset;
				public UInt32 LoggerNameOffset;
			}

			/// <summary>
			/// The overlapping fields at 8 and 16 mirror native unions: HistoricalContext spans
			/// Version and Linkage, and KernelHandle shares its space with TimeStamp. The 16-byte
			/// Guid runs from 24 to 40, ClientContext sits at 40 and Flags at 44, so the header is
			/// 48 bytes.
			/// </summary>
			[StructLayout(LayoutKind.Explicit)]
			public struct WNODE_HEADER
			{
				[FieldOffset(0)]
				public UInt32 BufferSize;			// Size of entire buffer inclusive of this ULONG
				[FieldOffset(4)]
				public UInt32 ProviderId;			// Provider Id of driver returning this buffer
				[FieldOffset(8)]
				public UInt64 HistoricalContext;    // Logger use
				[FieldOffset(8)]
				public UInt32 Version;				// Reserved
				[FieldOffset(12)]
				public UInt32 Linkage;				// Linkage field reserved for WMI
				[FieldOffset(16)]
				public IntPtr KernelHandle;			// Wnode that was passed down
				[FieldOffset(16)]
				public UInt64 TimeStamp;			// Timestamp as returned in units of 100ns since 1/1/1601
				[FieldOffset(24)]
				public Guid Guid;					// Guid for data block returned with results
				[FieldOffset(40)]
				public ClockSource ClientContext;	// Clock resolution to use when logging the timestamp for each event
				[FieldOffset(44)]
				public WNodeFlags Flags;			// Flags, such as tracing enabled
			}


			/// <summary>
			/// Each default instance gets a new random session Guid.
			/// </summary>
			public Properties()
				: this(Guid.NewGuid())
			{ }

			public Properties(Guid guid)
				: base(-1, VLSMemoryBlockType.HGlobal)
			{
				// BufferSize starts at FirstAvailableOffset and is replaced with the full size
				// once the names are written.
				Header.t.Wnode.BufferSize = (UInt32)FirstAvailableOffset;
				Header.t.Wnode.ClientContext = ClockSource.QueryPerformanceCounter;
				// TracedGuid marks the Guid member, set just below, as valid.
				Header.t.Wnode.Flags = WNodeFlags.TracedGuid;
				Header.t.Wnode.Guid = guid;
			}


			private string _LogFileName;
			public string LogFileName
			{
				get { CheckDirty(); return _LogFileName; }
				// Setters only call SetDirty. The strings reach the unmanaged block through
				// CopyVariableDataToUnmanaged.
				set { _LogFileName = value; SetDirty(); }
			}

			private string _LoggerName;
			public string LoggerName
			{
				get { CheckDirty(); return _LoggerName; }
				set { _LoggerName = value; SetDirty(); }
			}


			protected override void CopyVariableDataFromUnmanaged()
			{
				// These offsets are the ones held in the header, whether written here or filled in
				// by the native call.
				LoggerName = ReadUnicodeStringAt((int)Header.t.LoggerNameOffset, -1);
				LogFileName = ReadUnicodeStringAt((int)Header.t.LogFileNameOffset, -1);
			}

			/// <summary>
			/// Order matters here. The logger name goes first at FirstAvailableOffset, and the
			/// value returned by that write becomes the log file offset. The value returned by the
			/// last write becomes the total BufferSize, so moving either string or the size update
			/// breaks the offsets.
			/// </summary>
			protected override void CopyVariableDataToUnmanaged()
			{
				// Ok, now write the session name.
				Header.t.LoggerNameOffset = (UInt32)FirstAvailableOffset;
				Header.t.LogFileNameOffset = (UInt32)WriteUnicodeStringAt(FirstAvailableOffset, LoggerName, true);
				Header.t.Wnode.BufferSize = (UInt32)WriteUnicodeString(LogFileName, true);
			}
		}
		#endregion
	}
}
