using System.Management;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;

namespace Alvovio.Diag.Os {
	/// <summary>
	/// Install states as numbered here, 0 to 4.
	/// </summary>
	public enum MsiFeatureInstallState {
		NotInstalled = 0,
		Installed = 1,
		PartiallyInstalled = 2,
		Indeterminate = 3,
		Error = 4,
		}



	public static class WellKnownSIDs {
		public static class Group {
			/// <summary>
			/// Fixed SIDs for the local built-in Administrators and Users groups.
			/// </summary>
			public const string BuiltinAdministrators = "S-1-5-32-544";
			public const string BuiltinUsers = "S-1-5-32-545";
			}
		}

	}
