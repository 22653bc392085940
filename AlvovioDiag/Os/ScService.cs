using System;
using System.Collections.Generic;
using System.Windows.Markup;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// A service a script asks about: which one, and how its install state, exit code, start mode
	/// and run state are judged in a report. Each Interpret method gives Hidden when the state is
	/// as expected.
	/// </summary>
	public class ScService : ScriptItem
	{
		/// <summary>
		/// Start modes, as bits so that several can be accepted at once. AutoDelayed is an
		/// automatic start that the service table cannot tell from Auto.
		/// </summary>
		[Flags]
		public enum StartMode
		{
			None		= 0,
			Boot		= 0x01,
			System		= 0x02,
			Auto		= 0x04,
			AutoDelayed	= 0x08,
			Manual		= 0x10,
			Disabled	= 0x20
		}

		/// <summary>
		/// Named sets of accepted exit codes: Ok is 0; OkOrNeverRun adds 1077 (the service has
		/// not been started since the system started).
		/// </summary>
		public enum ExitCodes
		{
			Ok,
			OkOrNeverRun
		}

		public string ServiceName { get; set; }
		/// <summary>
		/// None accepts every start mode.
		/// </summary>
		public StartMode AcceptableStartModes { get; set; }
		/// <summary>
		/// Null or empty accepts every exit code.
		/// </summary>
		public int[] AcceptableExitCodes { get; set; }
		public SdRptTbl.StatusType StatusIfNotInstalled { get; set; }
		public SdRptTbl.StatusType StatusIfBadExitCode { get; set; }
		public SdRptTbl.StatusType StatusIfBadStartMode { get; set; }
		public SdRptTbl.StatusType StatusIfNotRunning { get; set; }
		public SdRptTbl.StatusType StatusIfRunning { get; set; }
		public SdRptTbl.StatusType StatusIfLoginUserNotSystemAccount { get; set; }
		/// <summary>
		/// Report the service in one test instead of one test per check.
		/// </summary>
		public bool CollapseToOneTest { get; set; }
		public bool TestLoginUserPermissionsIfNotSystemAccount { get; set; }
		/// <summary>
		/// Also collect the groups of the account the service logs on as.
		/// </summary>
		public bool GetLogOnAsGroupMembership { get; set; }
		/// <summary>
		/// Privileges the logon account must hold.
		/// </summary>
		public ServicePrivs PrivsOn { get; set; }
		/// <summary>
		/// Privileges the logon account must not hold.
		/// </summary>
		public ServicePrivs PrivsOff { get; set; }

		public ScService()
		{
			AcceptableStartModes = StartMode.None;
			AcceptableExitCodes = null;
			StatusIfNotInstalled = SdRptTbl.StatusType.Error;
			StatusIfBadExitCode = SdRptTbl.StatusType.Error;
			StatusIfBadStartMode = SdRptTbl.StatusType.Warning;
			StatusIfNotRunning = SdRptTbl.StatusType.Hidden;
			StatusIfRunning = SdRptTbl.StatusType.Hidden;
			StatusIfLoginUserNotSystemAccount = SdRptTbl.StatusType.Hidden;
			PrivsOn = new ServicePrivs();
			PrivsOff = new ServicePrivs();
		}

		/// <param name="checkRunning">A service that is not running is an error.</param>
		/// <param name="errorIfNotInstalled">A missing service is an error; otherwise it is
		/// only information.</param>
		/// <param name="collapseToOneTest">Report the service in one test.</param>
		public ScService(string serviceName, StartMode acceptableStartModes, int[] acceptableExitCodes,
			bool checkRunning, bool errorIfNotInstalled, bool collapseToOneTest)
			: this()
		{
			ServiceName = serviceName;
			AcceptableStartModes = acceptableStartModes;
			AcceptableExitCodes = acceptableExitCodes;
			StatusIfNotRunning = checkRunning ? SdRptTbl.StatusType.Error : SdRptTbl.StatusType.Hidden;
			StatusIfNotInstalled = errorIfNotInstalled ? SdRptTbl.StatusType.Error : SdRptTbl.StatusType.Information;
			CollapseToOneTest = collapseToOneTest;
		}

		public ScService(string serviceName, StartMode acceptableStartModes, ExitCodes acceptableExitCodes,
			bool checkRunning, bool errorIfNotInstalled, bool collapseToOneTest)
			: this(serviceName, acceptableStartModes, ToCodes(acceptableExitCodes), checkRunning, errorIfNotInstalled, collapseToOneTest)
		{
		}

		private static int[] ToCodes(ExitCodes codes)
		{
			if (codes == ExitCodes.OkOrNeverRun)
				return new int[] { (int)ServiceTbl.ServiceExitCode.Ok, (int)ServiceTbl.ServiceExitCode.NeverStarted };
			return new int[] { (int)ServiceTbl.ServiceExitCode.Ok };
		}

		public SdRptTbl.StatusType InterpretInstallStatus(bool installed)
		{
			return installed ? SdRptTbl.StatusType.Hidden : StatusIfNotInstalled;
		}

		public SdRptTbl.StatusType InterpretExitCode(int exitCode)
		{
			if (AcceptableExitCodes == null || AcceptableExitCodes.Length == 0)
				return SdRptTbl.StatusType.Hidden;
			return Array.IndexOf(AcceptableExitCodes, exitCode) >= 0 ? SdRptTbl.StatusType.Hidden : StatusIfBadExitCode;
		}

		public SdRptTbl.StatusType InterpretStartMode(ServiceTbl.ServiceStartMode mode)
		{
			if (AcceptableStartModes == StartMode.None)
				return SdRptTbl.StatusType.Hidden;
			return (AcceptableStartModes & ToStartMode(mode)) != StartMode.None ? SdRptTbl.StatusType.Hidden : StatusIfBadStartMode;
		}

		/// <summary>
		/// StatusIfRunning for a running service, Hidden otherwise.
		/// </summary>
		public SdRptTbl.StatusType InterpretRunningStatus(ServiceTbl.ServiceStatus status)
		{
			return status == ServiceTbl.ServiceStatus.Running ? StatusIfRunning : SdRptTbl.StatusType.Hidden;
		}

		/// <summary>
		/// The bits that accept a stored start mode; an automatic start is accepted by Auto and
		/// by AutoDelayed.
		/// </summary>
		private static StartMode ToStartMode(ServiceTbl.ServiceStartMode mode)
		{
			switch (mode)
			{
				case ServiceTbl.ServiceStartMode.BootStart: return StartMode.Boot;
				case ServiceTbl.ServiceStartMode.SystemStart: return StartMode.System;
				case ServiceTbl.ServiceStartMode.AutoStart: return StartMode.Auto | StartMode.AutoDelayed;
				case ServiceTbl.ServiceStartMode.DemandStart: return StartMode.Manual;
				case ServiceTbl.ServiceStartMode.Disabled: return StartMode.Disabled;
			}
			return StartMode.None;
		}
	}

	/// <summary>
	/// A list of user rights, written in markup as UserPrivs items.
	/// </summary>
	[ContentProperty("Privs")]
	public class ServicePrivs
	{
		public List<UserPrivs> Privs { get; private set; }

		public ServicePrivs()
		{
			Privs = new List<UserPrivs>();
		}
	}
}
