using System;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Os {
	[Flags] public enum PortConnectivity {
		Closed = 0,
		PartialMatch_IPv4 = 0x01,
		/// <summary>
		/// A full match always carries its partial bit, so testing the partial flag also finds full
		/// matches.
		/// </summary>
		FullMatch_IPv4 = 0x02 | PartialMatch_IPv4,
		PartialMatch_IPv6 = 0x04,
		FullMatch_IPv6 = 0x08 | PartialMatch_IPv6,

		PartialMatch =  PartialMatch_IPv4 | PartialMatch_IPv6,
		/// <summary>
		/// Covers all four bits, 0x0F.
		/// </summary>
		FullMatch =  PartialMatch | FullMatch_IPv4 | FullMatch_IPv6
		}

	[Flags] public enum PortStatus {
		Closed = 0,
		Open = 1,
		Restricted = 2
		}

	}
