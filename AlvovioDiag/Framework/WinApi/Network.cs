using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace Alvovio.Diag.Framework.WinApi
{
	/// <summary>
	/// Network calls: shares and sessions of the server service, and the Winsock provider
	/// catalogs.
	/// </summary>
	public static class Network
	{
		#region Shares and sessions

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct SHARE_INFO_502
		{
			public string shi502_netname;
			public int shi502_type;
			public string shi502_remark;
			public int shi502_permissions;
			/// <summary>
			/// -1 means no limit.
			/// </summary>
			public int shi502_max_uses;
			public int shi502_current_uses;
			public string shi502_path;
			public string shi502_passwd;
			public int shi502_reserved;
			public IntPtr shi502_security_descriptor;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct SESSION_INFO_502
		{
			public string sesi502_cname;
			public string sesi502_username;
			public int sesi502_num_opens;
			/// <summary>
			/// Seconds the session has been active.
			/// </summary>
			public int sesi502_time;
			/// <summary>
			/// Seconds the session has been idle.
			/// </summary>
			public int sesi502_idle_time;
			public int sesi502_user_flags;
			public string sesi502_cltype_name;
			public string sesi502_transport;
		}

		private const int STYPE_MASK = 0x000000FF;
		private const int STYPE_TEMPORARY = 0x40000000;
		private const int STYPE_SPECIAL = unchecked((int)0x80000000);

		/// <summary>
		/// Lists the shares of this computer, or returns null when the server cannot be asked
		/// (level 502 needs administrator rights).
		/// </summary>
		public static List<SHARE_INFO_502> EnumShares()
		{
			IntPtr buffer = IntPtr.Zero;
			int read, total, resume = 0;
			int result = NetShareEnum(null, 502, out buffer, MAX_PREFERRED_LENGTH, out read, out total, ref resume);
			if (result != NERR_Success)
				return null;
			try
			{
				return ReadArray<SHARE_INFO_502>(buffer, read);
			}
			finally
			{
				NetApiBufferFree(buffer);
			}
		}

		/// <summary>
		/// Lists the sessions other computers hold on this one, or returns null when the server
		/// cannot be asked.
		/// </summary>
		public static List<SESSION_INFO_502> EnumSessions()
		{
			IntPtr buffer = IntPtr.Zero;
			int read, total, resume = 0;
			int result = NetSessionEnum(null, null, null, 502, out buffer, MAX_PREFERRED_LENGTH, out read, out total, ref resume);
			if (result != NERR_Success)
				return null;
			try
			{
				return ReadArray<SESSION_INFO_502>(buffer, read);
			}
			finally
			{
				NetApiBufferFree(buffer);
			}
		}

		/// <summary>
		/// Names a share type as language text keys, e.g. "Disk_LT" or "Ipc_LT, Special_LT".
		/// </summary>
		public static string ConvertShareType(int type)
		{
			StringBuilder text = new StringBuilder();
			switch (type & STYPE_MASK)
			{
				case 0: text.Append("Disk_LT"); break;
				case 1: text.Append("PrintQueue_LT"); break;
				case 2: text.Append("Device_LT"); break;
				case 3: text.Append("Ipc_LT"); break;
				default: text.Append((type & STYPE_MASK).ToString()); break;
			}
			if ((type & STYPE_SPECIAL) != 0)
				text.Append(", Special_LT");
			if ((type & STYPE_TEMPORARY) != 0)
				text.Append(", Temporary_LT");
			return text.ToString();
		}

		private static List<T> ReadArray<T>(IntPtr buffer, int count)
		{
			List<T> list = new List<T>();
			int size = Marshal.SizeOf(typeof(T));
			for (int i = 0; i < count; i++)
			{
				list.Add((T)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + (long)i * size), typeof(T)));
			}
			return list;
		}

		private const int NERR_Success = 0;
		private const int MAX_PREFERRED_LENGTH = -1;

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetShareEnum(string servername, int level, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries, ref int resume_handle);

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetSessionEnum(string servername, string UncClientName, string username, int level, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries, ref int resume_handle);

		[DllImport("netapi32.dll")]
		private static extern int NetApiBufferFree(IntPtr Buffer);

		#endregion

		#region Winsock catalog

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct WSAData
		{
			public short wVersion;
			public short wHighVersion;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
			public string szDescription;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
			public string szSystemStatus;
			public short iMaxSockets;
			public short iMaxUdpDg;
			public IntPtr lpVendorInfo;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct WSAPROTOCOLCHAIN
		{
			/// <summary>
			/// 0 for a layered provider, 1 for a base provider, more for a chain.
			/// </summary>
			public int ChainLen;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
			public uint[] ChainEntries;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct WSAPROTOCOL_INFO
		{
			public uint dwServiceFlags1;
			public uint dwServiceFlags2;
			public uint dwServiceFlags3;
			public uint dwServiceFlags4;
			public uint dwProviderFlags;
			public Guid ProviderId;
			public uint dwCatalogEntryId;
			public WSAPROTOCOLCHAIN ProtocolChain;
			public int iVersion;
			public int iAddressFamily;
			public int iMaxSockAddr;
			public int iMinSockAddr;
			public int iSocketType;
			public int iProtocol;
			public int iProtocolMaxOffset;
			public int iNetworkByteOrder;
			public int iSecurityScheme;
			public uint dwMessageSize;
			public uint dwProviderReserved;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string szProtocol;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct WSANAMESPACE_INFO
		{
			public Guid NSProviderId;
			public uint dwNameSpace;
			[MarshalAs(UnmanagedType.Bool)]
			public bool fActive;
			public uint dwVersion;
			public string lpszIdentifier;
		}

		[DllImport("ws2_32.dll", SetLastError = true)]
		public static extern int WSAStartup(short wVersionRequested, ref WSAData lpWSAData);

		[DllImport("ws2_32.dll")]
		public static extern int WSAGetLastError();

		[DllImport("ws2_32.dll")]
		public static extern int WSACleanup();

		/// <summary>
		/// Reads the protocol catalog. WSAStartup must have succeeded first. Throws
		/// SocketException when the catalog cannot be read.
		/// </summary>
		public static List<WSAPROTOCOL_INFO> GetProtocolProviders()
		{
			uint length = 0;
			// The first call fails with WSAENOBUFS and returns the size needed.
			WSAEnumProtocols(null, IntPtr.Zero, ref length);
			if (length == 0)
				throw new SocketException(WSAGetLastError());
			IntPtr buffer = Marshal.AllocHGlobal((int)length);
			try
			{
				int count = WSAEnumProtocols(null, buffer, ref length);
				if (count == SOCKET_ERROR)
					throw new SocketException(WSAGetLastError());
				return ReadArray<WSAPROTOCOL_INFO>(buffer, count);
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}

		/// <summary>
		/// Reads the namespace provider catalog. Throws SocketException when it cannot be read.
		/// </summary>
		public static List<WSANAMESPACE_INFO> GetNamespaceProviders()
		{
			uint length = 0;
			WSAEnumNameSpaceProviders(ref length, IntPtr.Zero);
			if (length == 0)
				throw new SocketException(WSAGetLastError());
			IntPtr buffer = Marshal.AllocHGlobal((int)length);
			try
			{
				int count = WSAEnumNameSpaceProviders(ref length, buffer);
				if (count == SOCKET_ERROR)
					throw new SocketException(WSAGetLastError());
				// The identifier strings point into the same buffer, so they are copied before it
				// is freed.
				return ReadArray<WSANAMESPACE_INFO>(buffer, count);
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}

		/// <summary>
		/// The DLL path of a protocol provider with its environment variables expanded, or an
		/// empty string when Winsock does not know the provider.
		/// </summary>
		public static string GetProviderPath(Guid providerId)
		{
			StringBuilder path = new StringBuilder(MAX_PATH);
			int length = path.Capacity;
			int errno;
			if (WSCGetProviderPath(ref providerId, path, ref length, out errno) != 0)
				return string.Empty;
			return Environment.ExpandEnvironmentVariables(path.ToString());
		}

		private const int SOCKET_ERROR = -1;
		private const int MAX_PATH = 260;

		[DllImport("ws2_32.dll", EntryPoint = "WSAEnumProtocolsW", SetLastError = true)]
		private static extern int WSAEnumProtocols(int[] lpiProtocols, IntPtr lpProtocolBuffer, ref uint lpdwBufferLength);

		[DllImport("ws2_32.dll", EntryPoint = "WSAEnumNameSpaceProvidersW", SetLastError = true)]
		private static extern int WSAEnumNameSpaceProviders(ref uint lpdwBufferLength, IntPtr lpnspBuffer);

		[DllImport("ws2_32.dll", CharSet = CharSet.Unicode)]
		private static extern int WSCGetProviderPath(ref Guid lpProviderId, StringBuilder lpszProviderDllPath, ref int lpProviderDllPathLen, out int lpErrno);

		#endregion

		#region Connectivity

		/// <summary>
		/// Status tells, when the object is made, whether an IPv4 network is reachable: some
		/// working interface other than loopback or a tunnel has an IPv4 address and an IPv4
		/// default gateway.
		/// </summary>
		public class IsNetv4Connected
		{
			public bool Status { get; private set; }

			public IsNetv4Connected()
			{
				Status = false;
				try
				{
					if (!NetworkInterface.GetIsNetworkAvailable())
						return;
					foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
					{
						if (nic.OperationalStatus != OperationalStatus.Up
							|| nic.NetworkInterfaceType == NetworkInterfaceType.Loopback
							|| nic.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
							continue;
						IPInterfaceProperties properties = nic.GetIPProperties();
						bool hasAddress = false;
						foreach (UnicastIPAddressInformation address in properties.UnicastAddresses)
						{
							if (address.Address.AddressFamily == AddressFamily.InterNetwork)
								hasAddress = true;
						}
						bool hasGateway = false;
						foreach (GatewayIPAddressInformation gateway in properties.GatewayAddresses)
						{
							if (gateway.Address.AddressFamily == AddressFamily.InterNetwork)
								hasGateway = true;
						}
						if (hasAddress && hasGateway)
						{
							Status = true;
							return;
						}
					}
				}
				catch (Exception) { }
			}
		}

		#endregion
	}
}
