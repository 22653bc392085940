namespace Alvovio.Diag.Framework.Win
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Security.Principal;

	using Alvovio.Diag.Framework.WinApi;
	using Alvovio.Diag.Framework.WinApi.TaskScheduler2;
	using TaskScheduler2 = Alvovio.Diag.Framework.WinApi.TaskScheduler2.TaskScheduler2;

	/// <summary>
	///   Process object to deal with operating system reboot.
	/// </summary>
	public static class
	SdRebooter
	{
		/// <summary>
		///   Product name.
		/// </summary>
		/// <remarks>
		///   All new changes should relate to this value.
		/// </remarks>
		private const String	ProductName							= "Alvovio Help";

		/// <summary>
		///   Codename of the scheduled task that executes when system starts.
		/// </summary>
		private const String	RunOnceName							= "Alvovio Help (relaunch)";

		public static Boolean		IsRebootScheduledForThisInstance { get; private set; }

		public static Boolean
		IsRebootScheduledForAnyInstance
		{
			get {
				if (IsRebootScheduledForThisInstance) {
					return true;
				}

				RegValue value;
				// The HKLM entry acts as a machine-wide marker shared by all instances; its data
				// is never read.
				return RegKey.TryGetValue(@"HKLM\Software\Microsoft\Windows\CurrentVersion\RunOnce", RunOnceName, SystemView.Native, out value);
			}
		}

		public static Boolean		IsRebooting { get; private set; }

		public static Boolean		HasRebooted { get; private set; }

		/// <summary>
		///   We use that magical number as a special exit signal to Dalrelin.exe.
		/// </summary>
		public const Int32 MagicExitCode = 19836935;

		/// <summary>
		///   Flag value to indicate if reboot is needed after all the operations.
		/// </summary>
		private static Boolean needs_reboot;

		/// <summary>
		///   Get or set the needReboot flag
		/// </summary>
		public static Boolean
		NeedsReboot
		{
			get {
				return needs_reboot;
			}
			set {
				// Once it is turned to true, no more turning back, there won't
				// be too much operation to require reboot.

				needs_reboot	=
					needs_reboot
				  ? true
				  : value;
			}
		}

		/// <summary>
		///   Set the reboot task so that it will resume denpendent opertions after reboot.
		/// </summary>
		public static Boolean
		SetRebootDependentOperation()
		{
			if (IsRebootScheduledForThisInstance) {
				return true;
			}

			// Another instance already owns the marker, so this one must not reboot.
			if (IsRebootScheduledForAnyInstance) {
				// Cancel out the reboot attempt and leave it to other instance.

				return false;
			}

			// An empty value is used only as the marker; the relaunch itself goes through
			// ScheduleRebootTask.
			if (WritableRegKey.TrySetValue(@"HKLM\Software\Microsoft\Windows\CurrentVersion\RunOnce", new RegString(RunOnceName, ""), SystemView.Native)) {
				IsRebootScheduledForThisInstance = true;
				return true;
			}

			return false;
		}

		public static void
		CancelRebootDependentOperation()
		{
			if (IsRebootScheduledForThisInstance) {
				// Only the instance that wrote the marker removes it, so another instance's reboot
				// is left alone.
				WritableRegKey.TryDeleteValue(@"HKLM\Software\Microsoft\Windows\CurrentVersion\RunOnce", RunOnceName, SystemView.Native);
			}

			IsRebootScheduledForThisInstance = false;
		}

		/// <summary>
		///   Execute the operations that need to be executed after reboot.
		/// </summary>
		public static void
		ExecutePostRebootTasks()
		{
			HasRebooted = true;
			// The HKCU run-once entry is kept, since Windows removes it once it has run.
			UnscheduleRebootTask(false);
		}

		/// <summary>
		///   Initiates a reboot of the computer.
		/// </summary>
		/// <returns>True if the request was heeded.</returns>
		/// <remarks>
		///   We want to invoke this method only on CLEAN success of scanning
		///   operations because it will die silently.
		/// </remarks>
		public static Boolean
		DoReboot()
		{
			if (!SetRebootDependentOperation()) {
				// Don't reboot.
				return false;
			}

			// This overload schedules no relaunch; the caller must arrange the restart.
			IsRebooting = true;
			return true;
		}

		public static Boolean
		DoReboot (String path, String sdbFile)
		{
			if (!SetRebootDependentOperation()) {
				// Don't reboot.
				return false;
			}

			if (ScheduleRebootTask(path, "-relaunch \"" + sdbFile + "\"")) {
				IsRebooting = true;
				return true;
			}
			else {
				// Scheduling failed, so the HKLM marker is released to let another instance or a
				// later attempt reboot.
				CancelRebootDependentOperation();
			}

			return false;
		}

		/// <summary>
		///   Clean the junk things which we want to get rid of.
		/// </summary>
		///
		/// <remarks>
		///   * Removes the reboot entry from Windows registry.
		///   * Deletes some .ex_ files in the %temp% directory
		/// </remarks>
		///

		public static void
		CleanUp()
		{
			// While a reboot is pending the marker and scheduled task must survive until the
			// machine restarts.
			if (!IsRebooting) {
				// Clean up schedule task completely.
				CancelRebootDependentOperation();

				// Only in the instance that scheduled to reboot.
				if (HasRebooted) {
					DeleteFilesInTempDir();
				}
			}
		}

		/// <summary>
		///   Initiate the Windows Kernel to exit first, then reboot the computer.
		/// </summary>
		public static Boolean
		ExitWindows()
		{
			// ExitWindowsEx needs the shutdown privilege enabled in the process token; without it
			// the call fails.
			if (WinApi.Process.AddTokenPrivilege(WinApi.Process.TokenPrivilege.SeShutdownPrivilege)) {

				if (OsApi.ExitWindowsEx(OsApi.ExitWindowsAction.Reboot,
				                        OsApi.ExitWindowsReason.PlannedOSSecurityFix)) {
					return true;
				}
				else {
					int errorCode = Marshal.GetLastWin32Error();
					throw new Win32Exception(errorCode);
				}
			}
			return false;
		}

		///////////////////////////////////////////////////////////////////////

		//
		// Set the restart task.  Next time Windows starts, the task will be run with administrative
		// privileges.
		//
		private static Boolean
		ScheduleRebootTask (String program_path, String program_args)
		{
			ScheduleUserMessageBoxes();
			// The run-once entry is only a fallback, used when the Task Scheduler route throws.
			return CreateScheduledTask(program_path, program_args) || ScheduleViaRunOnce(program_path, program_args);
		}

		private static String GetUserSid()
		{
			return WindowsIdentity.GetCurrent().User.Value;
		}

		private static String GetUserName()
		{
			return WindowsIdentity.GetCurrent().Name;
		}

		//////////////////////////////////////////////////////////////////////
		/// Schedule User Message Boxes
		//////////////////////////////////////////////////////////////////////
		private static void
		ScheduleUserMessageBoxes ()
		{
			// Not really needed since this product doesn't create user message boxes.
		}

		//
		// Create the restart task using the Task Scheduler 2.0 API.  The task registers an
		// interest in the Logon event.  When the user logs on we relaunch the program.
		// The tasks consist of actions to execute when the task is triggered.  Any needed
		// state is passed to the relaunched instance in the args, or by using registry.
		//
		private static Boolean
		CreateScheduledTask (String path, String args)
		{
			try {
				var task_service = TaskScheduler2.GetInstance();
				task_service.Connect(null, null, null, null);

				var task_def = task_service.NewTask(0);
				var action = (IExecAction)task_def.Actions.Create(TaskActionType.Exec);
				action.Path = path;
				action.Arguments = args;
				task_def.RegistrationInfo.Author = ProductName;
				task_def.RegistrationInfo.Description = "Continue a pending scan after reboot.";
				task_def.Settings.Enabled = true;
				// Highest run level relaunches elevated; the interactive token ties the run to the
				// user who logs on.
				task_def.Principal.LogonType = TaskLogonType.InteractiveToken;
				task_def.Principal.RunLevel = TaskRunLevel.Highest;

				var logon_trigger = (ILogonTrigger)task_def.Triggers.Create(TaskTriggerType2.Logon);
				logon_trigger.Enabled = true;
				// The trigger fires only at logon of the current user's SID.
				logon_trigger.UserId = GetUserSid();
				
				// CreateOrUpdate replaces a task left from an earlier run under the same name.
				task_service.GetFolder("\\").RegisterTaskDefinition(RunOnceName, task_def, TaskCreation.CreateOrUpdate, null, null, TaskLogonType.InteractiveToken, null);

				return true;

			} catch {
				// No reboot happens.
			}

			return false;
		}

		private static Boolean
		ScheduleViaRunOnce (String path, String args)
		{
			// The program path is quoted so spaces in it survive the command line.
			String runonce_entry = "\"" + path + "\" " + args;
			using (var key = WritableRegKey.Open(RegHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\RunOnce", SystemView.Native, WritableRegKey.DesiredAccess.Write, true)) {
				if (key != null) {
					return key.TrySetValue(new RegString(RunOnceName, runonce_entry));
				}
			}

			return false;
		}

		// Unschedule the tasks scheduled.
		private static void
		UnscheduleRebootTask (bool deleteRunOnce)
		{
			DeleteScheduledTask(RunOnceName);

			if (deleteRunOnce) {
				// This should only be deleted if we can't reboot successfully.
				DeleteRunOnceTask(RunOnceName);
			}

			DeleteUserMessageTasks();
		}

		//
		// Remove the restart task using the Task Scheduler 2.0 API.
		//
		private static void
		DeleteScheduledTask (String name)
		{
			try {
				var task_service = TaskScheduler2.GetInstance();
				task_service.Connect(null, null, null, null);
				task_service.GetFolder("\\").DeleteTask(name, 0);
			} catch {
				// Do nothing.
			}
		}

		private static void
		DeleteRunOnceTask (String name)
		{
			WritableRegKey.TryDeleteValue(@"HKCU\Software\Microsoft\Windows\CurrentVersion\RunOnce", RunOnceName, SystemView.Native);
		}

		//
		// User message boxes removed when the reboot process is finished or if it is canceled.
		//
		private static void
		DeleteUserMessageTasks()
		{
			// No user message boxes to delete.
		}


		/// <summary>
		///   Launch DalreLin.exe to delete the .ex_ files in the %temp% directory.
		/// </summary>
		private static void
		DeleteFilesInTempDir()
		{
			try {
				var startInfo = new ProcessStartInfo(GetExeDir() + @"\SymDiag.exe");
				startInfo.Arguments = "--cleanupstsfx";
				// The helper runs with %temp% as its working directory, where the files to delete
				// live.
				startInfo.WorkingDirectory = Environment.GetEnvironmentVariable("temp");
				startInfo.WindowStyle = ProcessWindowStyle.Hidden;
				using (System.Diagnostics.Process.Start(startInfo)) {
				}
			}
			catch {
				// Do nothing.
			}
		}

		private static String GetExeDir()
		{
			return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		}
	}
}
