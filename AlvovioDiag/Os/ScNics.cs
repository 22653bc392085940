using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Records every network adapter with its addresses and its gateways and DHCP, DNS and WINS
	/// servers.
	/// </summary>
	public class ScNics : Collector
	{
		public override SdCmdTbl.Status Run()
		{
			Sql.TransactionBegin(Db);
			WriteGlobal();
			foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
			{
				// One adapter that cannot be read does not stop the others.
				try
				{
					WriteNic(adapter);
				}
				catch (Exception) { }
			}
			WriteView();
			Sql.TransactionEnd(Db);
			return SdCmdTbl.Status.Succeeded;
		}

		/// <summary>
		/// The computer's global IP settings, one row for NicDoc. A setting this system cannot give
		/// is left empty.
		/// </summary>
		private void WriteGlobal()
		{
			NicGlobal global = new NicGlobal();
			global.HostName = global.DomainName = global.DhcpScopeName = global.NodeType = string.Empty;
			try
			{
				IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
				try { global.HostName = properties.HostName; } catch (Exception) { }
				try { global.DomainName = properties.DomainName; } catch (Exception) { }
				try { global.DhcpScopeName = properties.DhcpScopeName; } catch (Exception) { }
				try { global.NodeType = properties.NodeType.ToString(); } catch (Exception) { }
				try { global.IsWinsProxyEnabled = properties.IsWinsProxy; } catch (Exception) { }
			}
			catch (Exception) { }
			global.Write(Db);
		}

		private void WriteNic(NetworkInterface adapter)
		{
			Nic nic = new Nic();
			nic.Id = adapter.Id;
			nic.Name = adapter.Name;
			nic.Description = adapter.Description;
			nic.TypeOfNic = adapter.NetworkInterfaceType.ToString();
			nic.Status = adapter.OperationalStatus;
			nic.Mac = FormatMac(adapter.GetPhysicalAddress());
			try { nic.Speed = adapter.Speed; } catch (Exception) { }
			IPInterfaceProperties properties = adapter.GetIPProperties();
			try { nic.DnsSuffix = properties.DnsSuffix; } catch (Exception) { nic.DnsSuffix = string.Empty; }
			nic.Write(Db);

			int number = 0;
			foreach (UnicastIPAddressInformation address in properties.UnicastAddresses)
			{
				// The address row's id is the adapter id, a dot and the address number.
				string addressId = adapter.Id + "." + number++;
				WriteIp(addressId, NicIpTbl.Type.Unicast, address.Address);
				NicIpAddress details = new NicIpAddress();
				details.NicIpIdFK = addressId;
				details.IPv4Mask = string.Empty;
				try
				{
					if (address.Address.AddressFamily == AddressFamily.InterNetwork && address.IPv4Mask != null)
						details.IPv4Mask = address.IPv4Mask.ToString();
				}
				catch (Exception) { }
				try
				{
					details.PrefixOrigin = address.PrefixOrigin;
					if (address.PrefixOrigin == PrefixOrigin.Dhcp)
						details.DhcpLeaseDate = DateTime.Now.AddSeconds(address.DhcpLeaseLifetime);
				}
				catch (Exception) { }
				details.Write(Db);
			}
			foreach (GatewayIPAddressInformation gateway in properties.GatewayAddresses)
				WriteIp(adapter.Id, NicIpTbl.Type.Gateway, gateway.Address);
			WriteServers(adapter.Id, NicIpTbl.Type.DhcpServer, delegate { return properties.DhcpServerAddresses; });
			WriteServers(adapter.Id, NicIpTbl.Type.DnsServer, delegate { return properties.DnsAddresses; });
			WriteServers(adapter.Id, NicIpTbl.Type.WinsServer, delegate { return properties.WinsServersAddresses; });
		}

		private delegate IPAddressCollection AddressList();

		/// <summary>
		/// Some server lists are not available on every system; such a list adds no row.
		/// </summary>
		private void WriteServers(string nicId, NicIpTbl.Type type, AddressList list)
		{
			try
			{
				foreach (IPAddress address in list())
					WriteIp(nicId, type, address);
			}
			catch (Exception) { }
		}

		private void WriteIp(string idFK, NicIpTbl.Type type, IPAddress address)
		{
			NicIp ip = new NicIp();
			ip.IdFK = idFK;
			ip.AddressType = type;
			ip.Address = address.ToString();
			ip.Write(Db);
		}

		/// <summary>
		/// "00-1A-2B-3C-4D-5E"; empty for an adapter without a physical address.
		/// </summary>
		private static string FormatMac(PhysicalAddress address)
		{
			byte[] bytes = address == null ? new byte[0] : address.GetAddressBytes();
			return BitConverter.ToString(bytes);
		}

		private void WriteView()
		{
			Sql sql = new Sql(Db, NicTbl.ToString());
			sql.AddFields(new Field[] { NicTbl.Name_LTH, NicTbl.Description_LTH, NicTbl.TypeOfNic_LTH,
				NicTbl.Mac_LTH, NicTbl.Status_LTHD, NicTbl.Speed_LTH, NicTbl.DnsSuffix_LTH });
			sql.AddOrderBy(NicTbl.Name_LTH, Sql.OrderBy.asc);
			new ScGridView(sql, new ObjectName(this), @"Network_LT\Adapters_LT").Write(Db);
		}
	}
}
