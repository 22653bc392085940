using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;

using Alvovio.Diag.Os;

namespace Alvovio.Diag.Os {
	/// <summary>
	/// Network configuration commands; only the Winsock catalog listing exists.
	/// </summary>
	public enum NetworkConfigCmd {
		WinsockShowCatalog
		}



	}
