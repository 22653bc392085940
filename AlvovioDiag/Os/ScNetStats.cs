/*
 * Writes the machine's IPv4 and IPv6 statistics for TCP, UDP, IP and ICMP as rows inside one
 * transaction, then stores a flow document and a view that points to it. Each address family runs
 * in its own try block, so an exception in one family does not remove rows the other has already
 * written. Run returns Success even when both blocks fail.
 */
using System;
using System.Net.NetworkInformation;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;

using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os {
	public class ScNetStats: Collector {
		public override SdCmdTbl.Status Run() {
			Sql.TransactionBegin(Db);

			IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
			// If any getter or Write in this block throws, the remaining IPv4 statistics are
			// skipped, but rows written before the throw stay in the open transaction.
			try {
				TcpStatistics mTcpStatistics = ipGlobalProperties.GetTcpIPv4Statistics() ;
                SdTcpV4Statistics mSdTcpStatistics = new SdTcpV4Statistics(mTcpStatistics);
                mSdTcpStatistics.Write(Db);
				UdpStatistics mUdpStatistics = ipGlobalProperties.GetUdpIPv4Statistics() ;
                SdUdpV4Statistics mSdUdpStatistics = new SdUdpV4Statistics(mUdpStatistics);
                mSdUdpStatistics.Write(Db);
				IPGlobalStatistics mIpGlobalStatistics = ipGlobalProperties.GetIPv4GlobalStatistics();
                SdIpV4GlobalStatistics mSdIpGlobalStatistics = new SdIpV4GlobalStatistics(mIpGlobalStatistics);
                mSdIpGlobalStatistics.Write(Db);
				IcmpV4Statistics mIcmpStatistics = ipGlobalProperties.GetIcmpV4Statistics();
                SdIcmpV4Statistics mSdIcmpStatistics = new SdIcmpV4Statistics(mIcmpStatistics);
                mSdIcmpStatistics.Write(Db);
			}
			catch (Exception) { 
			}

			// A separate block, so an IPv6 failure cannot cancel the IPv4 rows written above.
			try {
				TcpStatistics mTcpStatistics6 = ipGlobalProperties.GetTcpIPv6Statistics() ;
                SdTcpV6Statistics mSdTcpStatistics6 = new SdTcpV6Statistics(mTcpStatistics6);
                mSdTcpStatistics6.Write(Db);
				UdpStatistics mUdpStatistics6 = ipGlobalProperties.GetUdpIPv6Statistics() ;
                SdUdpV6Statistics mSdUdpStatistics6 = new SdUdpV6Statistics(mUdpStatistics6);
                mSdUdpStatistics6.Write(Db);
				IPGlobalStatistics mIpGlobalStatistics6 = ipGlobalProperties.GetIPv6GlobalStatistics();
                SdIpV6GlobalStatistics mSdIpGlobalStatistics6 = new SdIpV6GlobalStatistics(mIpGlobalStatistics6);
                mSdIpGlobalStatistics6.Write(Db);
				IcmpV6Statistics mIcmpStatistics6 = ipGlobalProperties.GetIcmpV6Statistics();
                SdIcmpV6Statistics mSdIcmpStatistics6 = new SdIcmpV6Statistics(mIcmpStatistics6);
                mSdIcmpStatistics6.Write(Db);
			}
			catch (Exception) { 
			}
			// Create the view that shows this data
			WriteView();

			// This is reached even when both blocks failed, in which case only the view rows are
			// committed.
			Sql.TransactionEnd(Db);
			return SdCmdTbl.Status.Success;
		}

		//Add a new view of the database entry
		private void WriteView() {
			ObjectName os = new ObjectName(this);
			FlowDoc flowDoc = new FlowDoc ("NetworkStats", Alvovio.Diag.Framework.SdResource.GetString (System.Reflection.Assembly.GetExecutingAssembly (), "Alvovio.Diag.Os.Reports.NicStats.xaml"), new ObjectName());
			// The id returned by Write is what ties the view below to this stored document.
			long docId = flowDoc.Write(Db);

			FlowDocView view = new FlowDocView(os, "Network_LT\\NicStats_LT", docId);
			view.Write(Db);
		}
	} //End of ScNetStats
}
