/*
 * Collects the operating system's identity and stores it as one SdSystem record. Run fills the
 * record from Environment.OSVersion, from the kernel32 calls GetVersionEx and GetProductInfo, from
 * the machine PROCESSOR_ARCHITECTURE variable, from the registry ProductName value and from the
 * WMI Win32_ComputerSystem model. The platform type is worked out before the name, because the
 * version 6 naming helpers read it back from the record to choose a workstation or a server name.
 * Write then publishes name, type, platform type and architecture to OsInfo.Current and to
 * database variables, and saves the record, all inside one transaction.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Management;
using System.DirectoryServices;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.WinApi;
using Alvovio.Diag.Framework.NativeApi;
using Alvovio.Diag.Framework.NativeApi.Cmd;
using OsType = Alvovio.Diag.Framework.SdOs.OsType;
using OsArchitecture = Alvovio.Diag.Framework.SdOs.OsArchitecture;
using OsPlatformType = Alvovio.Diag.Framework.SdOs.OsPlatformType;


namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Collect system-level information from an OS.
	/// </summary>
	public class ScSdSystem : Collector
	{
		#region Version Constants

		// Used to determine OS version.
		// http://msdn2.microsoft.com/en-us/library/ms724429(VS.85).aspx

		private const int VER_NT_WORKSTATION          = 0x0000001;
		private const int VER_NT_DOMAIN_CONTROLLER    = 0x0000002;
		private const int VER_NT_SERVER               = 0x0000003;

		private const int VER_SUITE_SMALLBUSINESS     = 0x00000001;
		private const int VER_SUITE_ENTERPRISE        = 0x00000002;
		private const int VER_SUITE_TERMINAL          = 0x00000010;
		private const int VER_SUITE_DATACENTER        = 0x00000080;
		private const int VER_SUITE_SINGLEUSERTS      = 0x00000100;
		private const int VER_SUITE_PERSONAL          = 0x00000200;
		private const int VER_SUITE_BLADE             = 0x00000400;

		#endregion


		#region

		//  defines C structure used to retrieve OS information.
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct OSVERSIONINFOEX 
		{
			/// <summary>
			/// Callers must set dwOSVersionInfoSize to Marshal.SizeOf of this struct before calling
			/// GetVersionEx, which reads it to learn which layout to fill. The layout is
			/// sequential, so the order and width of these fields must stay as they are.
			/// </summary>
			public int
				dwOSVersionInfoSize,
				dwMajorVersion,
				dwMinorVersion,
				dwBuildNumber,
				dwPlatformId;

			// Maintenance string for PSS usage.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
			public string szCSDVersion;

			/// <summary>
			/// wSuiteMask is tested one bit at a time against the VER_SUITE_ flags in
			/// OsProductEdition5.
			/// </summary>
			public short
				wServicePackMajor,
				wServicePackMinor,
				wSuiteMask;

			/// <summary>
			/// wProductType is compared with the VER_NT_ values; VER_NT_WORKSTATION marks a
			/// workstation product.
			/// </summary>
			public byte
				wProductType,
				wReserved;
		}

		#endregion

		#region Win32 API.

		/// <summary>
		/// Returns false on failure; OsNameVer5 and GetOSProductEdition both check the result
		/// before trusting the struct.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

		/// <summary>
		/// Retrieves additional information about the version and type of the operating system product.
		/// http://msdn2.microsoft.com/en-us/library/ms724358.aspx
		/// GetProductInfo returns the product type, stored in the location pointed to by the pdwReturnedProductType.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern bool GetProductInfo(int dwOSMajorVersion, int dwOSMinorVersion, int dwSpMajorVersion, int dwSpMinorVersion, out int pdwReturnedProductType);

		#endregion

		/// <summary>
		/// Run the command.
		/// </summary>
		public override SdCmdTbl.Status Run() {

			// Platform, service pack and version string are copied straight from the runtime's
			// view of the OS.
			SdSystem sdSystem = new SdSystem();
			sdSystem.Platform = Environment.OSVersion.Platform;
			sdSystem.ServicePack = Environment.OSVersion.ServicePack;
			sdSystem.VersionString = Environment.OSVersion.VersionString;

			// Create an OS version object that contains VB6 compatible major and minor version.
			sdSystem.Version = new SdSystemVersion(Environment.OSVersion.Version);

			// Identify the platform type.
			sdSystem.PlatformType = GetOsPlatformType();

			OsType osType;
			// This must run after PlatformType is set above: for major version 6, GetOSName asks
			// the record whether it is a workstation.
			sdSystem.Name = GetOSName(sdSystem, out osType);
			sdSystem.ProductName = GetProductName();
			sdSystem.OsType = osType;
			sdSystem.Architecture = GetOSArchitecture();
			sdSystem.Model = GetWmiComputerSystemModel();

			// The transaction groups every row written by Write, so the variables and the record
			// are committed together.
			Sql.TransactionBegin(Db);
			Write(Db, sdSystem);
			Sql.TransactionEnd(Db);

			return SdCmdTbl.Status.Success;
		}

		/// <summary>
		/// Write the data to the database.
		/// </summary>
		/// <param name="db">Database to write to.</param>
		/// <param name="sdSystem">System information to write.</param>
		private void Write(Db db, SdSystem sdSystem) {

			// Write the object name so that we can label rows created by this collector.
			ObjectName source = new ObjectName(this);
			
			//  Set singletons to be used by other modules on the client.
			OsInfo.Current.OsName        = sdSystem.Name;
			// Enum values are stored as their names, such as the OsType member name, not as
			// numbers.
			OsInfo.Current.OsType        = sdSystem.OsType.ToString();
			OsInfo.Current.OsPlatformType= sdSystem.PlatformType.ToString();
			OsInfo.Current.OsArch        = sdSystem.Architecture.ToString();

			// Set the architecture for SdOs
			DbVar.Set(db, "Architecture.Os", (int)sdSystem.Architecture, source);
			// Set the architecture for the system, too.
			DbVar.Set(db, "Architecture.Os", (int)sdSystem.Architecture, source);

			// Records the standard (non-daylight) name of the current time zone.
			DbVar dbVar = new DbVar(db);
			dbVar.Set("Sd.TimeZone", TimeZone.CurrentTimeZone.StandardName, new ObjectName(this));

			// The record is saved last, after the shared singletons and variables are set.
			sdSystem.Write(db);
		}

		/// <summary>
		/// Read the product name from the registry.
		/// </summary>
		private string GetProductName() {

			// CollectValue stores the registry value in Db and returns an id that
			// StRegValue.Lookup uses to read the row back.
			RegistryCollector col = new RegistryCollector(Db);
			long valueName;

			try {
				valueName = 
					col.CollectValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", SystemView.Native);
				StRegValue stRegValue = StRegValue.Lookup(Db, valueName);
				if(StRegValue.IsPresent(stRegValue))
					return stRegValue.Value;

			} catch ( Exception ) {
			}

			// A missing value, or any exception from collection or lookup, gives an empty product
			// name.
			return string.Empty;
		}

		/// <summary>
		/// Build a meaningful text string of the operating system.
		/// http://msdn2.microsoft.com/en-us/library/system.environment.osversion.aspx
		/// </summary>
		private string GetOSName(SdSystem sdSystem, out OsType osType) {

			// The name is built from the runtime's version numbers, then prefixed and suffixed
			// below.
			OperatingSystem osInfo = Environment.OSVersion;
			Version vs = osInfo.Version;
			StringBuilder OsName = new StringBuilder();
			osType = OsType.Os_Unknown;

			// Win32Windows selects the 9x naming path and Win32NT the NT naming path; any other
			// platform adds no version text, leaving only "Windows " and the suffixes.
			if( osInfo.Platform == PlatformID.Win32Windows ) {

				OsName.Append( OsNameWin95(vs, out osType) );

			} else if( osInfo.Platform == PlatformID.Win32NT ) {

				// Majors 3 and 4 are named here, 5 and 6 are passed to helpers, and any other
				// major adds no version text.
				switch ( vs.Major ) {
					case 3:
						OsName.Append("NT 3.51");
						osType = OsType.Os_NT351;
						break;

					case 4:
						OsName.Append("NT 4.0");
						osType = OsType.Os_NT40;
						break;

					case 5:
						OsName.Append( OsNameVer5(vs, out osType) );
						break;

					// Only minors 0, 1 and 2 are named; another minor under major 6 adds nothing.
					case 6:
						switch (vs.Minor) {
							case 0:
								OsName.Append( OsNameVer60(sdSystem, vs, out osType) );
								break;
							case 1:
								OsName.Append( OsNameVer61(sdSystem, vs, out osType) );
								break;
							case 2:
								OsName.Append( OsNameVer62(sdSystem, vs, out osType) );
								break;
						}

						break;
				}
			}

			// The prefix goes in after the version text so the helpers can return bare names like
			// "XP" or "2008 R2".
			OsName.Insert(0, "Windows ");
			bool isServer;
			// The isServer result is not used here; only the edition text is appended. For
			// example, an XP workstation without the personal suite gives "XP Professional" from
			// OsNameVer5 and "Professional" here, so the name reads "Windows XP Professional
			// Professional" until the Replace below collapses it.
			OsName.AppendFormat(" {0}", GetOSProductEdition(out isServer));
			if(osInfo.ServicePack != "") {
				OsName.AppendFormat(" {0}", osInfo.ServicePack);
			}
			// The numeric value of the architecture enum is printed before "-bit".
			OsName.AppendFormat(" {0}-bit", (int)GetOSArchitecture());

			// Replace some doubly named instances with one occurrence.
			OsName.Replace("Professional Professional", "Professional");

			return OsName.ToString();
		}

		private string OsNameWin95(Version vs, out OsType osType) {

			osType = OsType.Os_Unknown;

			// Minor 0 names 95, minor 10 the 98 family and minor 90 Me; any other minor returns an
			// empty string with Os_Unknown.
			switch( vs.Minor ) {
				case 0:
					osType = OsType.Os_95;
					return "95";

				case 10:
					if( vs.Revision.ToString() == "2222A" ) {
						osType = OsType.Os_98SE;
						return "98SE";
					} else {
						osType = OsType.Os_98;
						return "98";
					}

				case 90:
					osType = OsType.Os_Me;
					return "Me";			
			}

			return string.Empty;
		}

		private string OsNameVer5(Version vs, out OsType osType) {

			OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX() ;
			// GetVersionEx needs the struct size filled in; fSuccess is kept so the product type
			// is only trusted when the call worked.
			osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf( typeof( OSVERSIONINFOEX ) );
			bool fSuccess = GetVersionEx(ref osVersionInfo);

			osType = OsType.Os_Unknown;

			// Minors 0 and 1 are decided from the version alone; only minor 2 needs the system
			// metric and the product type.
			if (vs.Minor == 0) {
				osType = OsType.Os_2000;
				return "2000";
			} else if (vs.Minor == 1) {
				osType = OsType.Os_XP;
				return "XP";
			} else if (vs.Minor == 2) {
				// Index 89 (SM_SERVERR2) is passed to GetSystemMetrics, and any positive result is
				// treated as 2003 R2. Otherwise a workstation product type gives XP, and every
				// remaining case becomes plain 2003.
				if( OsApi.GetSystemMetrics(89) > 0 ) {
					osType = OsType.Os_2003_R2;
					return "2003 R2";
				} else if( fSuccess && osVersionInfo.wProductType == VER_NT_WORKSTATION ) {
					osType = OsType.Os_XP;
					return "XP Professional";
				} else {
					osType = OsType.Os_2003;
					return "2003";
				}
			}

			return string.Empty;
		}

		private string OsNameVer60(SdSystem sdSystem, Version vs, out OsType osType) {

			osType = OsType.Os_Unknown;
			// PlatformType comes from GetOsPlatformType, so a workstation edition gives the client
			// name and anything else the server name.
			if( sdSystem.PlatformType == OsPlatformType.Workstation ) {
				osType = OsType.Os_Vista;
				return "Vista";
			} else {
				osType = OsType.Os_2008;
				return "2008";
			}
		}

		private string OsNameVer61(SdSystem sdSystem, Version vs, out OsType osType) {

			osType = OsType.Os_Unknown;
			if( sdSystem.PlatformType == OsPlatformType.Workstation ) {
				osType = OsType.Os_7;
				return "7";
			} else {
				osType = OsType.Os_2008_R2;
				return "2008 R2";
			}
		}

		private string OsNameVer62(SdSystem sdSystem, Version vs, out OsType osType) {

			osType = OsType.Os_Unknown;
			if( sdSystem.PlatformType == OsPlatformType.Workstation ) {
				osType = OsType.Os_8;
				return "8";
			} else {
				osType = OsType.Os_2012;
				return "Server 2012";
			}
		}


		/// <summary>
		/// Uses the machine-level PROCESSOR_ARCHITECTURE environment variable to identify
		/// if the OS we are running on is 64-bit or 32-bit.
		/// </summary>
		private static OsArchitecture GetOSArchitecture() {
			// Stays null if reading the machine variable throws, which later counts as 32-bit.
			string envProcArchitecture = null;
			try {
				// Read the processor architecture from the machine environment.
				envProcArchitecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE",
					EnvironmentVariableTarget.Machine);
			} catch (Exception) {
			}

			// Only the first three characters are compared, ignoring case. For example "AMD64"
			// differs from "x86" and gives Arch_64, "x86" gives Arch_32, and a null or empty value
			// also gives Arch_32.
			if (!string.IsNullOrEmpty(envProcArchitecture) && string.Compare(envProcArchitecture, 0, "x86", 0, 3, true) != 0) {
                return OsArchitecture.Arch_64;
            } else { 
                return OsArchitecture.Arch_32;
            }
		}

		/// <summary>
		/// Retrieves the OS edition.
		/// </summary>
		private string GetOSProductEdition(out bool isServer) {

			// isServer starts as true, so a failed GetVersionEx, an unhandled major version or an
			// unnamed edition all count as a server.
			isServer = true;
			OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();
			OperatingSystem osInfo = Environment.OSVersion;

			osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf( typeof(OSVERSIONINFOEX) );
			// Without a filled struct no edition can be chosen, so an empty string is returned.
			if( !GetVersionEx(ref osVersionInfo) )
				return "";

			// Major 4 and 5 use the GetVersionEx product type and suite mask; major 6 uses
			// GetProductInfo; any other major returns an empty string.
			switch( osInfo.Version.Major )
			{
				case 4:
					return OsProductEdition4(osVersionInfo, out isServer);

				case 5:
					return OsProductEdition5(osInfo, osVersionInfo, out isServer);

				case 6:
					return OsProductEdition6(osInfo, out isServer);
			}

			return "";
		}


		/// <summary>
		/// Calls GetOSProductEdition only for its isServer flag; the edition text is discarded.
		/// </summary>
		private OsPlatformType GetOsPlatformType() {

			bool isServer;
			GetOSProductEdition(out isServer);
			if (!isServer)
				return OsPlatformType.Workstation;
			else
				return OsPlatformType.Server;
		}

		private string OsProductEdition4(OSVERSIONINFOEX osVersionInfo, out bool isServer) {

			// Only the product type decides here; the suite mask is not read for major 4.
			if( osVersionInfo.wProductType == VER_NT_WORKSTATION ) {
				isServer = false;
				return "Workstation";
			} else {
				isServer = true;
				return "Server";
			}
		}

		private string OsProductEdition5(OperatingSystem osInfo, OSVERSIONINFOEX osVersionInfo, out bool isServer) {

			// Workstations report Home Edition when the personal suite bit is set, else
			// Professional.
			if( osVersionInfo.wProductType == VER_NT_WORKSTATION ) {

				isServer = false;
				if( (osVersionInfo.wSuiteMask & VER_SUITE_PERSONAL) == VER_SUITE_PERSONAL )
					return "Home Edition";
				else
					return "Professional";

			} else if( osVersionInfo.wProductType == VER_NT_SERVER ) {

				isServer = true;
				// Only minor 0 gets a server edition name; a VER_NT_SERVER with any other minor
				// falls through to the empty string, still marked as a server.
				if( osInfo.Version.Minor == 0 ) {
					if( (osVersionInfo.wSuiteMask & VER_SUITE_DATACENTER) == VER_SUITE_DATACENTER )
						return "Datacenter Server";
					else if( (osVersionInfo.wSuiteMask & VER_SUITE_ENTERPRISE) == VER_SUITE_ENTERPRISE )
						return "Advanced Server";
					else
						return "Server";
				}
			} else {

				// Every other product type, such as VER_NT_DOMAIN_CONTROLLER, is checked for
				// Datacenter, then Enterprise, then Blade, and defaults to Standard Edition.
				isServer = true;
				if( (osVersionInfo.wSuiteMask & VER_SUITE_DATACENTER) == VER_SUITE_DATACENTER )
					return "Datacenter Edition";
				else if( (osVersionInfo.wSuiteMask & VER_SUITE_ENTERPRISE) == VER_SUITE_ENTERPRISE )
					return "Enterprise Edition";
				else if( (osVersionInfo.wSuiteMask & VER_SUITE_BLADE) == VER_SUITE_BLADE )
					return "Web Edition";
				else
					return "Standard Edition";
			}

			return "";
		}

		// http://msdn2.microsoft.com/en-us/library/ms724358.aspx
		private string OsProductEdition6(OperatingSystem osInfo, out bool isServer) {

			// Only the editions wrapped in IsWS clear this flag; every other case, including an
			// unmatched code, stays a server.
			isServer = true;
			int productSKUType;
			// Service pack 0.0 is passed and the return value is ignored, so productSKUType is
			// used as the call left it.
			GetProductInfo(osInfo.Version.Major, osInfo.Version.Minor, 0, 0, out productSKUType);
			// The cast to uint lets case labels above int.MaxValue, such as 0xABCDABCD, be
			// matched.
			uint SKU = (uint)productSKUType;

			// Each code maps to a fixed edition name; client editions go through IsWS so the
			// caller sees a workstation.
			switch (SKU)
			{
				case 0x00000000:
					return "Unknown Edition";
				case 0x00000001:
					return IsWS("Ultimate", out isServer);
				case 0x00000002:
					return IsWS("Home Basic", out isServer);
				case 0x00000003:
					return IsWS("Home Premium", out isServer);
				case 0x00000004:
					return IsWS("Enterprise", out isServer);
				case 0x00000005:
					return IsWS("Home Basic N", out isServer);
				case 0x00000006:
					return IsWS("Business", out isServer);
				case 0x00000007:
					return "Server Standard (full installation)";
				case 0x00000008:
					return "Server Datacenter (full installation)";
				case 0x00000009:
					return "Small Business Server";
				case 0x0000000A:
					return "Server Enterprise (full installation)";
				case 0x0000000B:
					return IsWS("Starter", out isServer);
				case 0x0000000C:
					return "Server Datacenter (core installation)";
				case 0x0000000D:
					return "Server Standard (core installation)";
				case 0x0000000E:
					return "Server Enterprise (core installation)";
				case 0x00000010:
					return IsWS("Business N", out isServer);
				case 0x00000011:
					return "Web Server (full installation)";
				case 0x00000012:
					return IsWS("HPC Edition", out isServer);
				case 0x00000013:
					return "Storage Server 2008 R2 Essentials";
				case 0x00000014:
					return "Storage Server Express";
				case 0x00000015:
					return "Storage Server Standard";
				case 0x00000016:
					return "Storage Server Workgroup";
				case 0x00000017:
					return "Storage Server Enterprise";
				case 0x00000018:
					return "Server 2008 for Windows Essential Server Solutions";
				case 0x0000001B:
					return IsWS("Enterprise N", out isServer);
				case 0x0000001A:
					return IsWS("Home Premium N", out isServer);
				case 0x0000001C:
					return IsWS("Ultimate N", out isServer);
				case 0x0000001D:
					return "Web Server (core installation)";
				case 0x0000001E:
					return "Essential Business Server Management Server";
				case 0x0000001F:
					return "Essential Business Server Security Server";
				case 0x00000020:
					return "Essential Business Server Messaging Server";
				case 0x00000021:
					return "Server Foundation";
				case 0x00000022:
					return "Home Server 2011";
				case 0x00000023:
					return "Server 2008 without Hyper-V for Windows Essential Server Solutions";
				case 0x00000024:
					return "Server Standard without Hyper-V (full installation)";
				case 0x00000025:
					return "Server Datacenter without Hyper-V (full installation)";
				case 0x00000026:
					return "Server Enterprise without Hyper-V (full installation)";
				case 0x00000027:
					return "Server Datacenter without Hyper-V (core installation)";
				case 0x00000028:
					return "Server Standard without Hyper-V (core installation)";
				case 0x00000029:
					return "Server Enterprise without Hyper-V (core installation)";
				case 0x0000002A:
					return "Hyper-V Server";
				case 0x0000002F:
					return IsWS("Starter N", out isServer);
				case 0x00000030:
					return IsWS("Professional", out isServer);
				case 0x00000031:
					return IsWS("Professional N", out isServer);
				case 0x00000032:
					return "Small Business Server 2011 Essentials";
				case 0x00000038:
					return "MultiPoint Server";
				case 0x0000004A:
					return IsWS("Consumer Preview", out isServer);
				case 0xABCDABCD:
					return "Unlicensed";
			}

			// A code not listed here gives an empty edition and keeps isServer true.
			return "";
		}

		/// <summary>
		/// Returns the edition unchanged and marks it as a workstation.
		/// </summary>
		private string IsWS(string edition, out bool isServer) {

			isServer = false;
			return edition;
		}

		/// <summary>
		/// Return the model stored in the Win32_ComputerSystem WMI class. 
		/// </summary>
		private string GetWmiComputerSystemModel() {

			ManagementObjectSearcher searcher;
			try {
				// Queries the root\CIMV2 namespace for the Model property only.
				searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT Model FROM Win32_ComputerSystem");
				foreach (ManagementObject queryObj in searcher.Get()) {
					// The first instance with a non-null Model wins; no instances, only null
					// models or any exception give an empty string.
					if(queryObj["Model"] != null) {
						return queryObj["Model"].ToString();
					}
				}
			} catch (Exception) {
			}

			return string.Empty;
		}
	}
}
