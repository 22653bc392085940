using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// The operating system of the scanned machine as ScSdSystem records it. Products read it
	/// back with Lookup.
	/// </summary>
	public class SdSystem : DbVarClass<SdSystem>
	{
		protected override string Dll
		{
			get { return "Os.dll"; }
		}

		public PlatformID Platform { get; set; }
		public string ServicePack { get; set; }
		public string VersionString { get; set; }
		public SdSystemVersion Version { get; set; }
		public SdOs.OsPlatformType PlatformType { get; set; }
		/// <summary>
		/// Display name, e.g. "Windows 7 Professional Service Pack 1 64-bit".
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// ProductName as the registry holds it.
		/// </summary>
		public string ProductName { get; set; }
		public SdOs.OsType OsType { get; set; }
		public SdOs.OsArchitecture Architecture { get; set; }
		/// <summary>
		/// Computer model from WMI; empty when WMI gave none.
		/// </summary>
		public string Model { get; set; }

		public SdSystem()
		{
			Version = new SdSystemVersion();
		}

		/// <summary>
		/// The view to use on this machine for the one asked for. A 32-bit operating system has no
		/// WOW64 layer, so every view is the native one there; on a 64-bit system the view is kept.
		/// </summary>
		public static SystemView GetView(Db db, SystemView view)
		{
			if (Lookup(db, App.Current.ExecutionDir).Architecture == SdOs.OsArchitecture.Win32)
				return SystemView.Native;
			return view;
		}
	}

	/// <summary>
	/// Major and minor version of the operating system as plain numbers, which VB6 and the XML
	/// serializer can read, unlike System.Version.
	/// </summary>
	public class SdSystemVersion
	{
		public int Major { get; set; }
		public int Minor { get; set; }

		public SdSystemVersion()
		{
		}

		public SdSystemVersion(Version version)
		{
			Major = version.Major;
			Minor = version.Minor;
		}
	}
}
