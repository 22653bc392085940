using System.Collections.Generic;

using Alvovio.Diag.Framework;


namespace Alvovio.Diag.Os {
	/// <summary>
	/// Addresses found for each network role, given as ranges.
	/// </summary>
	public interface NetworkEnvironment {
		List<IpAddressRange> DefaultGateways { get; }
		List<IpAddressRange> DhcpServers { get; }
		List<IpAddressRange> DnsServers { get; }
		List<IpAddressRange> WinsServers { get; }
		List<IpAddressRange> LocalSubnets { get; }
		}

	}
