using System;
using System.Net.NetworkInformation;
using System.Reflection;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Base of the network statistics ScNetStats records. Each class copies the values of the
	/// .NET statistics object of the same property names; a value the system does not report
	/// keeps 0.
	/// </summary>
	public abstract class SdNetStatistics<T> : DbVarClass<T>
	{
		protected override string Dll
		{
			get { return "Os.dll"; }
		}

		protected void CopyFrom(object statistics)
		{
			foreach (PropertyInfo target in GetType().GetProperties())
			{
				PropertyInfo source = statistics.GetType().GetProperty(target.Name);
				if (source == null || !target.CanWrite)
					continue;
				try
				{
					target.SetValue(this, source.GetValue(statistics, null), null);
				}
				catch (Exception) { }
			}
		}
	}

	public abstract class SdTcpStatistics<T> : SdNetStatistics<T>
	{
		public long ConnectionsAccepted { get; set; }
		public long ConnectionsInitiated { get; set; }
		public long CumulativeConnections { get; set; }
		public long CurrentConnections { get; set; }
		public long ErrorsReceived { get; set; }
		public long FailedConnectionAttempts { get; set; }
		public long MaximumConnections { get; set; }
		public long MaximumTransmissionTimeout { get; set; }
		public long MinimumTransmissionTimeout { get; set; }
		public long ResetConnections { get; set; }
		public long ResetsSent { get; set; }
		public long SegmentsReceived { get; set; }
		public long SegmentsResent { get; set; }
		public long SegmentsSent { get; set; }
	}

	public abstract class SdUdpStatistics<T> : SdNetStatistics<T>
	{
		public long DatagramsReceived { get; set; }
		public long DatagramsSent { get; set; }
		public long IncomingDatagramsDiscarded { get; set; }
		public long IncomingDatagramsWithErrors { get; set; }
		public int UdpListeners { get; set; }
	}

	public abstract class SdIpGlobalStatistics<T> : SdNetStatistics<T>
	{
		public int DefaultTtl { get; set; }
		public bool ForwardingEnabled { get; set; }
		public int NumberOfInterfaces { get; set; }
		public int NumberOfIPAddresses { get; set; }
		public int NumberOfRoutes { get; set; }
		public long OutputPacketRequests { get; set; }
		public long OutputPacketRoutingDiscards { get; set; }
		public long OutputPacketsDiscarded { get; set; }
		public long OutputPacketsWithNoRoute { get; set; }
		public long PacketFragmentFailures { get; set; }
		public long PacketReassembliesRequired { get; set; }
		public long PacketReassemblyFailures { get; set; }
		public long PacketReassemblyTimeout { get; set; }
		public long PacketsFragmented { get; set; }
		public long PacketsReassembled { get; set; }
		public long ReceivedPackets { get; set; }
		public long ReceivedPacketsDelivered { get; set; }
		public long ReceivedPacketsDiscarded { get; set; }
		public long ReceivedPacketsForwarded { get; set; }
		public long ReceivedPacketsWithAddressErrors { get; set; }
		public long ReceivedPacketsWithHeadersErrors { get; set; }
		public long ReceivedPacketsWithUnknownProtocol { get; set; }
	}

	public class SdTcpV4Statistics : SdTcpStatistics<SdTcpV4Statistics>
	{
		public SdTcpV4Statistics() { }
		public SdTcpV4Statistics(TcpStatistics statistics) { CopyFrom(statistics); }
	}

	public class SdTcpV6Statistics : SdTcpStatistics<SdTcpV6Statistics>
	{
		public SdTcpV6Statistics() { }
		public SdTcpV6Statistics(TcpStatistics statistics) { CopyFrom(statistics); }
	}

	public class SdUdpV4Statistics : SdUdpStatistics<SdUdpV4Statistics>
	{
		public SdUdpV4Statistics() { }
		public SdUdpV4Statistics(UdpStatistics statistics) { CopyFrom(statistics); }
	}

	public class SdUdpV6Statistics : SdUdpStatistics<SdUdpV6Statistics>
	{
		public SdUdpV6Statistics() { }
		public SdUdpV6Statistics(UdpStatistics statistics) { CopyFrom(statistics); }
	}

	public class SdIpV4GlobalStatistics : SdIpGlobalStatistics<SdIpV4GlobalStatistics>
	{
		public SdIpV4GlobalStatistics() { }
		public SdIpV4GlobalStatistics(IPGlobalStatistics statistics) { CopyFrom(statistics); }
	}

	public class SdIpV6GlobalStatistics : SdIpGlobalStatistics<SdIpV6GlobalStatistics>
	{
		public SdIpV6GlobalStatistics() { }
		public SdIpV6GlobalStatistics(IPGlobalStatistics statistics) { CopyFrom(statistics); }
	}

	public class SdIcmpV4Statistics : SdNetStatistics<SdIcmpV4Statistics>
	{
		public SdIcmpV4Statistics() { }
		public SdIcmpV4Statistics(IcmpV4Statistics statistics) { CopyFrom(statistics); }

		public long AddressMaskRepliesReceived { get; set; }
		public long AddressMaskRepliesSent { get; set; }
		public long AddressMaskRequestsReceived { get; set; }
		public long AddressMaskRequestsSent { get; set; }
		public long DestinationUnreachableMessagesReceived { get; set; }
		public long DestinationUnreachableMessagesSent { get; set; }
		public long EchoRepliesReceived { get; set; }
		public long EchoRepliesSent { get; set; }
		public long EchoRequestsReceived { get; set; }
		public long EchoRequestsSent { get; set; }
		public long ErrorsReceived { get; set; }
		public long ErrorsSent { get; set; }
		public long MessagesReceived { get; set; }
		public long MessagesSent { get; set; }
		public long ParameterProblemsReceived { get; set; }
		public long ParameterProblemsSent { get; set; }
		public long RedirectsReceived { get; set; }
		public long RedirectsSent { get; set; }
		public long SourceQuenchesReceived { get; set; }
		public long SourceQuenchesSent { get; set; }
		public long TimeExceededMessagesReceived { get; set; }
		public long TimeExceededMessagesSent { get; set; }
		public long TimestampRepliesReceived { get; set; }
		public long TimestampRepliesSent { get; set; }
		public long TimestampRequestsReceived { get; set; }
		public long TimestampRequestsSent { get; set; }
	}

	public class SdIcmpV6Statistics : SdNetStatistics<SdIcmpV6Statistics>
	{
		public SdIcmpV6Statistics() { }
		public SdIcmpV6Statistics(IcmpV6Statistics statistics) { CopyFrom(statistics); }

		public long DestinationUnreachableMessagesReceived { get; set; }
		public long DestinationUnreachableMessagesSent { get; set; }
		public long EchoRepliesReceived { get; set; }
		public long EchoRepliesSent { get; set; }
		public long EchoRequestsReceived { get; set; }
		public long EchoRequestsSent { get; set; }
		public long ErrorsReceived { get; set; }
		public long ErrorsSent { get; set; }
		public long MembershipQueriesReceived { get; set; }
		public long MembershipQueriesSent { get; set; }
		public long MembershipReductionsReceived { get; set; }
		public long MembershipReductionsSent { get; set; }
		public long MembershipReportsReceived { get; set; }
		public long MembershipReportsSent { get; set; }
		public long MessagesReceived { get; set; }
		public long MessagesSent { get; set; }
		public long NeighborAdvertisementsReceived { get; set; }
		public long NeighborAdvertisementsSent { get; set; }
		public long NeighborSolicitsReceived { get; set; }
		public long NeighborSolicitsSent { get; set; }
		public long PacketTooBigMessagesReceived { get; set; }
		public long PacketTooBigMessagesSent { get; set; }
		public long ParameterProblemsReceived { get; set; }
		public long ParameterProblemsSent { get; set; }
		public long RedirectsReceived { get; set; }
		public long RedirectsSent { get; set; }
		public long RouterAdvertisementsReceived { get; set; }
		public long RouterAdvertisementsSent { get; set; }
		public long RouterSolicitsReceived { get; set; }
		public long RouterSolicitsSent { get; set; }
		public long TimeExceededMessagesReceived { get; set; }
		public long TimeExceededMessagesSent { get; set; }
	}
}
