using System.Net;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// A range of IP addresses from First to Last; a single address has both the same.
	/// </summary>
	public class IpAddressRange
	{
		public IPAddress First { get; private set; }
		public IPAddress Last { get; private set; }

		public IpAddressRange(IPAddress address)
			: this(address, address)
		{
		}

		public IpAddressRange(IPAddress first, IPAddress last)
		{
			First = first;
			Last = last;
		}
	}
}
