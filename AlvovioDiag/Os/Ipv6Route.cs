using System;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// One route block of "netsh interface ipv6 show route verbose".
	/// </summary>
	public class Ipv6Route
	{
		/// <summary>
		/// Destination with prefix length, e.g. "fe80::/64".
		/// </summary>
		public string DestinationPrefix { get; set; }
		public int InterfaceIndex { get; set; }
		/// <summary>
		/// The gateway address, or the interface name for an on-link route.
		/// </summary>
		public string InterfaceName { get; set; }

		/// <summary>
		/// Takes the index as netsh prints it; text that is not a number leaves 0.
		/// </summary>
		public void SetInterfaceIndex(string text)
		{
			int index;
			InterfaceIndex = int.TryParse(text, out index) ? index : 0;
		}
	}
}
