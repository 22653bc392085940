using System;
using System.Net;
using System.Runtime.InteropServices;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Records the TCP connections and listeners and the UDP listeners of IPv4 and IPv6 with the
	/// process that owns each, as the IP helper reports them.
	/// </summary>
	public class NetConnections : Collector
	{
		private const int AF_INET = 2;
		private const int AF_INET6 = 23;
		private const int TCP_TABLE_OWNER_PID_ALL = 5;
		private const int UDP_TABLE_OWNER_PID = 1;
		private const int ERROR_INSUFFICIENT_BUFFER = 122;

		[DllImport("iphlpapi.dll", SetLastError = true)]
		private static extern int GetExtendedTcpTable(IntPtr pTcpTable, ref int pdwSize, bool bOrder, int ulAf, int TableClass, int Reserved);

		[DllImport("iphlpapi.dll", SetLastError = true)]
		private static extern int GetExtendedUdpTable(IntPtr pUdpTable, ref int pdwSize, bool bOrder, int ulAf, int TableClass, int Reserved);

		private delegate int TableCall(IntPtr table, ref int size);

		public override SdCmdTbl.Status Run()
		{
			Sql.TransactionBegin(Db);
			// Each table has its own try, so a family the system does not report leaves the others.
			try { ReadTcp4(); } catch (Exception) { }
			try { ReadTcp6(); } catch (Exception) { }
			try { ReadUdp4(); } catch (Exception) { }
			try { ReadUdp6(); } catch (Exception) { }
			WriteView();
			Sql.TransactionEnd(Db);
			return SdCmdTbl.Status.Succeeded;
		}

		/// <summary>
		/// Calls the IP helper once for the size and again for the table, and hands each row's
		/// address to the reader. A table is a row count followed by the rows.
		/// </summary>
		private void ReadTable(TableCall call, int rowSize, Action<IntPtr> readRow)
		{
			int size = 0;
			int result = call(IntPtr.Zero, ref size);
			if (result != ERROR_INSUFFICIENT_BUFFER && result != 0)
				throw new System.ComponentModel.Win32Exception(result);
			IntPtr buffer = Marshal.AllocHGlobal(size);
			try
			{
				result = call(buffer, ref size);
				if (result != 0)
					throw new System.ComponentModel.Win32Exception(result);
				int count = Marshal.ReadInt32(buffer);
				for (int i = 0; i < count; i++)
					readRow(new IntPtr(buffer.ToInt64() + 4 + (long)i * rowSize));
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}

		private void ReadTcp4()
		{
			// MIB_TCPROW_OWNER_PID: state, local address, local port, remote address, remote port,
			// owning process.
			ReadTable(delegate(IntPtr t, ref int s) { return GetExtendedTcpTable(t, ref s, true, AF_INET, TCP_TABLE_OWNER_PID_ALL, 0); }, 24,
				delegate(IntPtr row)
				{
					Store("TCP", (NetworkRow.NetworkState)Marshal.ReadInt32(row, 0),
						Ipv4(row, 4), Port(row, 8), Ipv4(row, 12), Port(row, 16), Marshal.ReadInt32(row, 20));
				});
		}

		private void ReadTcp6()
		{
			// MIB_TCP6ROW_OWNER_PID: local address, scope, port, remote address, scope, port,
			// state, owning process.
			ReadTable(delegate(IntPtr t, ref int s) { return GetExtendedTcpTable(t, ref s, true, AF_INET6, TCP_TABLE_OWNER_PID_ALL, 0); }, 56,
				delegate(IntPtr row)
				{
					Store("TCP", (NetworkRow.NetworkState)Marshal.ReadInt32(row, 48),
						Ipv6(row, 0), Port(row, 20), Ipv6(row, 24), Port(row, 44), Marshal.ReadInt32(row, 52));
				});
		}

		private void ReadUdp4()
		{
			// MIB_UDPROW_OWNER_PID: local address, local port, owning process.
			ReadTable(delegate(IntPtr t, ref int s) { return GetExtendedUdpTable(t, ref s, true, AF_INET, UDP_TABLE_OWNER_PID, 0); }, 12,
				delegate(IntPtr row)
				{
					Store("UDP", NetworkRow.NetworkState.None, Ipv4(row, 0), Port(row, 4), string.Empty, 0, Marshal.ReadInt32(row, 8));
				});
		}

		private void ReadUdp6()
		{
			// MIB_UDP6ROW_OWNER_PID: local address, scope, local port, owning process.
			ReadTable(delegate(IntPtr t, ref int s) { return GetExtendedUdpTable(t, ref s, true, AF_INET6, UDP_TABLE_OWNER_PID, 0); }, 28,
				delegate(IntPtr row)
				{
					Store("UDP", NetworkRow.NetworkState.None, Ipv6(row, 0), Port(row, 20), string.Empty, 0, Marshal.ReadInt32(row, 24));
				});
		}

		private static string Ipv4(IntPtr row, int offset)
		{
			return new IPAddress((uint)Marshal.ReadInt32(row, offset)).ToString();
		}

		private static string Ipv6(IntPtr row, int offset)
		{
			byte[] bytes = new byte[16];
			Marshal.Copy(new IntPtr(row.ToInt64() + offset), bytes, 0, 16);
			return new IPAddress(bytes).ToString();
		}

		/// <summary>
		/// Ports are held in network byte order in the low 16 bits.
		/// </summary>
		private static int Port(IntPtr row, int offset)
		{
			int value = Marshal.ReadInt32(row, offset);
			return ((value & 0xFF) << 8) | ((value >> 8) & 0xFF);
		}

		private void Store(string protocol, NetworkRow.NetworkState state, string localAddress, int localPort,
			string remoteAddress, int remotePort, int processId)
		{
			NetworkRow row = new NetworkRow();
			row.Protocol = protocol;
			row.State = state;
			row.LocalAddress = localAddress;
			row.LocalPort = localPort;
			row.RemoteAddress = remoteAddress;
			row.RemotePort = remotePort;
			row.ProcessId = processId;
			row.Write(Db);
		}

		private void WriteView()
		{
			Sql sql = new Sql(Db, NetworkRowTbl.ToString());
			sql.AddFields(new Field[] { NetworkRowTbl.Protocol_LTH, NetworkRowTbl.LocalAddress_LTH, NetworkRowTbl.LocalPort_LTH,
				NetworkRowTbl.RemoteAddress_LTH, NetworkRowTbl.RemotePort_LTH, NetworkRowTbl.State_LTHD,
				NetworkRowTbl.ProcessId_LTH, ProcessTbl.ProcessName_LTH });
			sql.Join(SqlInst.JoinType.Left, ProcessTbl.ProcessID_LTH, NetworkRowTbl.ProcessId_LTH);
			sql.AddOrderBy(NetworkRowTbl.LocalPort_LTH, Sql.OrderBy.asc);
			new ScGridView(sql, new ObjectName(this), @"Network_LT\Connections_LT").Write(Db);
		}
	}
}
