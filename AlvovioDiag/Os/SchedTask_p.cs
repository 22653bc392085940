using System;
using System.Management;

namespace Alvovio.Diag.Os {
	[Flags] public enum StTaskFlags : uint {
		None = 0,
		/// <summary>
		/// The low task flag bits 0x0001 to 0x2000, except 0x08.
		/// </summary>
		AllVersion1Flags = 0x3FF7,
		Interactive = 0x01,
		DeleteWhenDone = 0x02,
		Disabled = 0x04,
		RunOnlyIfIdle = 0x10,
		StopOnIdleEnd = 0x20,
		DisallowStartIfOnBatteries = 0x40,
		StopIfGoingOnBatteries = 0x80,
		RunOnlyIfDocked = 0x100,
		Hidden = 0x200,
		RunOnlyIfNetworkAvailable = 0x400,
		RestartOnIdle = 0x800,
		WakeToRun = 0x1000,
		RunOnlyIfLoggedOn = 0x2000,
		/// <summary>
		/// Flags from 0x1000000 up lie outside AllVersion1Flags.
		/// </summary>
		AllowDemandStart = 0x1000000,
		AllowHardTerminate = 0x2000000,
		StartWhenAvailable = 0x4000000,
		DisallowStartOnRemoteAppSession = 0x10000000,
		UseUnifiedSchedulingEngine = 0x20000000
		}



	public enum StTaskStatus {
		Unknown = 0,
		Disabled = 1,
		Queued = 2,
		Ready = 3,
		Running = 4,
		/// <summary>
		/// Values from 101 up form a separate range from the states 0 to 4.
		/// </summary>
		Stopped = 101,
		NotRunYet = 102,
		NoMoreRuns = 103,
		NoValidTriggers = 104,
		NotScheduled = 105
		}

	}
