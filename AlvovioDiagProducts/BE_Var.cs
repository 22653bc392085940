namespace Alvovio.Diag.Products
{
	/// <summary>
	/// These are shared names and constants: folder query names, registry keys and value names, and
	/// default settings.
	/// </summary>
	public static class BE_Var
	{
		/// <summary>
		/// Folder REG.Value names
		/// Each value name is a query to get a path to a Folder
		/// </summary>
		public static class Folder
		{
			// BE_Registry_Folder_Get.cs
			public const string Media_Server_Install = "BE_MS.Folder.Install";
			/// <summary>
			/// Each string is a query name that resolves to a folder path, not a path itself.
			/// </summary>
			public const string Remote_Agent_Install = "BE_RA.Folder.Install";

			// BE_Registry_Paths_Get.cs
			public const string BE_DEBUG = "BE.Folder.Debug";
			public const string BE_DATADIR = "BE.Folder.Data";
			public const string BE_INSTDIR = "BE.Folder.Install";
			public const string BE_CATDIR = "BE.Folder.Catalog";
			public const string BE_JOBLOGDIR = "BE.Folder.JobLogs";
			public const string BE_DEDUPDIR = "BE.Folder.PDDE";
		}

		/// <summary>
		/// Registry names and values to get folder paths
		/// </summary>
		public static class RegData
		{
			// BE_Query_Folder_Path.cs
			public const string Media_Server_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Backup Exec For Windows\Backup Exec\";
			/// <summary>
			/// This starts with a backslash so it can be appended to Media_Server_KEY. That key
			/// already ends in a backslash, so the joined path has a doubled separator.
			/// </summary>
			public const string Media_Server_Install_KEY = @"\Install";
			public const string VAL_Path = "Path";

            //Below two keys are required for XBU ticket for 14.1.4670.2080 - 586317
            public const string JobEngineService = "BackupExecJobEngine";
            /// <summary>
            /// These are service names. They are meant to be joined with SERVICE_KEY, which ends in
            /// a backslash.
            /// </summary>
            public const string BackupExecAgentAccelerator = "BackupExecAgentAccelerator";

            // BE_Registry_Paths_Get.cs Value name for install path
            public const string Debug_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Backup Exec For Windows\Backup Exec\Debug";
            public const string Engine_Misc_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Backup Exec For Windows\Backup Exec\Engine\Misc";
			public const string VAL_DataPath = "Data Path";
			public const string VAL_CatPath = "Catalog Path";
			public const string VAL_JobLogPath = "Job Log Path";
			// BE_Registry_Folder_Get.cs Value name for install path
			public const string SERVICE_KEY = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\";
			public const string VAL_ImagePath = "ImagePath";
			public const string VAL_InstDir = "InstallDir";

			public const string PDDE_CONFIG_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\PureDisk\Agent";
			public const string VAL_EtcPath = "EtcPath";

			// rtvScanSymAntiVirusINT.cs
			public const string REG_ADAMM = @"HKLM\SOFTWARE\Alvovio\Backup Exec for Windows\adamm";

			// rtvServicesBE.cs
			public const string DIODFT = "2";
			/// <summary>
			/// These defaults are compared as strings. Each CED_ message quotes its default
			/// literally, so a message must change whenever its value does.
			/// </summary>
			public const string DIOLDFT = "0";
			public const string DIOLTODFT = "1";
			/// <summary>
			/// The {0} placeholder receives the value actually found.
			/// </summary>
			public const string CED_DIODRIVER = @"DioDrivers is not default value of ""2"". Set to : {0}";
			public const string CED_DIOLOGALL = @"DioLogAll is enabled. Default value ""0"" Set to : {0}";
			public const string CED_DIOALL_LTO = @"DioAllLto is not default value of ""1"". Set to : {0}";
		}
	}
}
