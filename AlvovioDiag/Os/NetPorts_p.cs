using System;

using Alvovio.Diag.Framework;


namespace Alvovio.Diag.Os {
	/// <summary>
	/// Values match the IP protocol numbers; GRE, 47, has no ProtocolType member.
	/// </summary>
	public enum IpProtocol {
		TCP = (int) System.Net.Sockets.ProtocolType.Tcp,
		UDP = (int) System.Net.Sockets.ProtocolType.Udp,
		GRE = 47,
		ESP = (int) System.Net.Sockets.ProtocolType.IPSecEncapsulatingSecurityPayload,
		/// <summary>
		/// 256 lies outside the 8-bit protocol field, so it can't clash with a real protocol.
		/// </summary>
		Any = 256
		}

	[Flags] public enum IpVersion {
		None = 0,
		IPv4 = 0x01,
		IPv6 = 0x02,
		Any = IPv4 | IPv6
		}

	}
