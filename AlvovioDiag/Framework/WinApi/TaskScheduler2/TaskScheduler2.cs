using System;
using System.Runtime.InteropServices;

namespace Alvovio.Diag.Framework.WinApi.TaskScheduler2
{
	/// <summary>
	/// The Task Scheduler 2.0 service (taskschd.dll). The interfaces below are the COM interfaces
	/// of taskschd.h; they are dual, and are called here through IDispatch, so each one declares
	/// only the members this program uses.
	/// </summary>
	public static class TaskScheduler2
	{
		/// <summary>
		/// ProgID of CLSID_TaskScheduler {0F87369F-A4E5-4CFC-BD3E-73E6154572DD}
		/// </summary>
		private const string ProgID_TaskScheduler = "Schedule.Service";

		/// <summary>
		/// Creates the service object; call <see cref="ITaskService.Connect"/> before using it.
		/// Throws where the class is not registered.
		/// </summary>
		public static ITaskService GetInstance()
		{
			return (ITaskService)Activator.CreateInstance(Type.GetTypeFromProgID(ProgID_TaskScheduler, true));
		}
	}

	/// <summary>
	/// TASK_ACTION_TYPE
	/// </summary>
	public enum TaskActionType
	{
		Exec = 0
	}

	/// <summary>
	/// TASK_TRIGGER_TYPE2
	/// </summary>
	public enum TaskTriggerType2
	{
		Logon = 9
	}

	/// <summary>
	/// TASK_LOGON_TYPE
	/// </summary>
	public enum TaskLogonType
	{
		InteractiveToken = 3
	}

	/// <summary>
	/// TASK_RUNLEVEL_TYPE
	/// </summary>
	public enum TaskRunLevel
	{
		Highest = 1
	}

	/// <summary>
	/// TASK_CREATION
	/// </summary>
	[Flags]
	public enum TaskCreation
	{
		CreateOrUpdate = 6
	}

	[ComImport, Guid("2FABA4C7-4DA9-4013-9697-20CC3FD40F85"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ITaskService
	{
		/// <summary>
		/// Null arguments connect to the local computer as the current user.
		/// </summary>
		void Connect([In, Optional] object serverName, [In, Optional] object user, [In, Optional] object domain, [In, Optional] object password);

		ITaskFolder GetFolder([In, MarshalAs(UnmanagedType.BStr)] string path);

		/// <summary>
		/// Flags are reserved and must be 0.
		/// </summary>
		ITaskDefinition NewTask([In] uint flags);
	}

	[ComImport, Guid("8CFAC062-A080-4C15-9A88-AA7C2AF80DFC"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ITaskFolder
	{
		IRegisteredTask RegisterTaskDefinition([In, MarshalAs(UnmanagedType.BStr)] string path, [In] ITaskDefinition definition,
			[In] TaskCreation flags, [In, Optional] object userId, [In, Optional] object password, [In] TaskLogonType logonType,
			[In, Optional] object sddl);

		void DeleteTask([In, MarshalAs(UnmanagedType.BStr)] string name, [In] int flags);
	}

	[ComImport, Guid("9C86F320-DEE3-4DD1-B972-A303F26B061E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IRegisteredTask
	{
	}

	[ComImport, Guid("F5BC8FC5-536D-4F77-B852-FBC1356FDEB6"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ITaskDefinition
	{
		IRegistrationInfo RegistrationInfo { get; }
		ITriggerCollection Triggers { get; }
		ITaskSettings Settings { get; }
		IPrincipal Principal { get; }
		IActionCollection Actions { get; }
	}

	[ComImport, Guid("416D8B73-CB41-4EA1-805C-9BE9A5AC4A74"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IRegistrationInfo
	{
		string Description { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		string Author { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
	}

	[ComImport, Guid("8FD4711D-2D02-4C8C-87E3-EFF699DE127E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ITaskSettings
	{
		bool Enabled { get; set; }
	}

	[ComImport, Guid("D98D51E5-C9B4-496A-A9C1-18980261CF0F"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IPrincipal
	{
		TaskLogonType LogonType { get; set; }
		TaskRunLevel RunLevel { get; set; }
	}

	[ComImport, Guid("02820E19-7B98-4ED2-B2E8-FDCCCEFF619B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IActionCollection
	{
		IAction Create([In] TaskActionType type);
	}

	[ComImport, Guid("BAE54997-48B1-4CBE-9965-D6BE263EBEA4"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IAction
	{
	}

	[ComImport, Guid("4C3D624D-FD6B-49A3-B9B7-09CB3CD3F047"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IExecAction
	{
		string Path { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		string Arguments { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
	}

	[ComImport, Guid("85DF5081-1B24-4F32-878A-D9D14DF4CB77"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ITriggerCollection
	{
		ITrigger Create([In] TaskTriggerType2 type);
	}

	[ComImport, Guid("09941815-EA89-4B5B-89E0-2A773801FAC3"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ITrigger
	{
	}

	[ComImport, Guid("72DADE38-FAE4-4B3E-BAF4-5D009AF02B1C"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ILogonTrigger
	{
		bool Enabled { get; set; }
		string UserId { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
	}
}
