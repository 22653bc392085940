/*
 * Starts Winsock for the life of the object, reads the protocol and namespace provider catalogs,
 * and writes each entry as a row in its own table. It then registers two grid views over those
 * tables. The constructor must succeed before CollectCatalog is called. Dispose or the finalizer
 * calls WSACleanup once, and _started guards that call. All writes and views share one transaction
 * on the database passed in.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;
using NetSeter = Alvovio.Diag.Framework.WinApi.Network;

namespace Alvovio.Diag.Os
{
	public class WinsockShowCatalog
	{
		private Db _db;
		/// <summary>
		/// True only between a successful WSAStartup and the first Dispose, so WSACleanup never
		/// runs without a matching startup and never runs twice.
		/// </summary>
		private bool _started;

		public WinsockShowCatalog(Db db)
		{
			_db = db;
			// Checked before WSAStartup, so a null db leaves nothing to clean up. If the finalizer
			// runs for this partly built object, it finds _started false.
			if (_db == null)
			{
				throw new ArgumentNullException("cmd.Db");
			}

			NetSeter.WSAData	dat;
			dat = new NetSeter.WSAData();

			// 0x202 requests Winsock 2.2. Startup must succeed before the catalog can be
			// enumerated. A nonzero result throws with the last error code as the message.
			// The finalizer's cleanup balances a startup that succeeded only, so it is off until then.
			GC.SuppressFinalize(this);
			if (NetSeter.WSAStartup((short)0x202, ref dat) != 0)
			{
				throw new System.ComponentModel.Win32Exception("" + NetSeter.WSAGetLastError());
			}
			_started = true;
			GC.ReRegisterForFinalize(this);
		}

		/// <summary>
		/// Clears _started before cleanup, so a later call, including one from the finalizer, does
		/// nothing. It then stops finalization.
		/// </summary>
		public void Dispose()
		{
			if (_started)
			{
				_started = false;
				NetSeter.WSACleanup();
			}
			GC.SuppressFinalize(this);

		}

		~WinsockShowCatalog()
		{
			Dispose();
		}

		/// <summary>
		/// Protocol providers are written first, then namespace providers, then the views, all
		/// between TransactionBegin and TransactionEnd.
		/// </summary>
		public void CollectCatalog()
		{
			Sql.TransactionBegin(_db);
			List<NetSeter.WSAPROTOCOL_INFO> protocols = NetSeter.GetProtocolProviders();
			WriteProtocolProviders(protocols);

			List<NetSeter.WSANAMESPACE_INFO> pspecs = NetSeter.GetNamespaceProviders();
			WriteNamespaceProviders(pspecs);

			WriteViews();

			Sql.TransactionEnd(_db);
		}

		private void WriteProtocolProviders(List<NetSeter.WSAPROTOCOL_INFO> info)
		{
			ProtocolProvidersTbl tbl = new ProtocolProvidersTbl();
			// The table is created before any insert, so the rows have somewhere to go on each
			// run.
			new CreateDb(_db).TableCreate(tbl);

			foreach (NetSeter.WSAPROTOCOL_INFO p in info)
			{
				NetSeter.WSAPROTOCOL_INFO p2 = p;
				string proto_type = "";
				// The chain length picks the label. A length of 1 is a base provider, more than 1
				// is a chain, and 0 or less is a layered provider. For example, a ChainLen of 0
				// gives "Layered Service Provider".
				if (p2.ProtocolChain.ChainLen == 1)
				{
					proto_type = "Base Service Provider";
				}
				else if (p2.ProtocolChain.ChainLen > 1)
				{
					proto_type = "ProtocolChain layered to base protocol";
				}
				else
				{
					proto_type = "Layered Service Provider";
				}

				string display = NetSeter.GetProviderPath(p2.ProviderId);
	
				Sql<ProtocolProvidersTbl> s = new Sql<ProtocolProvidersTbl>(_db);
				s.AddField(ProtocolProvidersTbl.AddressFamilyI, p2.iAddressFamily);
				s.AddField(ProtocolProvidersTbl.AddressFamily_LTHD, Language.Append((ProtocolProvidersTbl.AddressFamilyType)p2.iAddressFamily));
				s.AddField(ProtocolProvidersTbl.ChainLength_LTH, p2.ProtocolChain.ChainLen);
				s.AddField(ProtocolProvidersTbl.Description_LTH, p2.szProtocol);
				s.AddField(ProtocolProvidersTbl.EntryID_LTH, (int)p2.dwCatalogEntryId);
				s.AddField(ProtocolProvidersTbl.EntryType_LTH, proto_type);
				s.AddField(ProtocolProvidersTbl.MaxLength_LTH, p2.iMaxSockAddr);
				s.AddField(ProtocolProvidersTbl.MinLength_LTH, p2.iMinSockAddr);
				s.AddField(ProtocolProvidersTbl.ProtocolI, p2.iProtocol);
				s.AddField(ProtocolProvidersTbl.Protocol_LTHD, Language.Append((ProtocolProvidersTbl.ProtocolType)p2.iProtocol));
				s.AddField(ProtocolProvidersTbl.ProviderID_LTH, p2.ProviderId.ToString());
				s.AddField(ProtocolProvidersTbl.SocketTypeI, p2.iSocketType);
				s.AddField(ProtocolProvidersTbl.SocketType_LTHD, Language.Append((ProtocolProvidersTbl.SocketType)p2.iSocketType));
				s.AddField(ProtocolProvidersTbl.Version_LTH, p2.iVersion);
				s.Insert();
			}
		}


		private void WriteNamespaceProviders(List<NetSeter.WSANAMESPACE_INFO> info)
		{
			NamespaceProvidersTbl tbl = new NamespaceProvidersTbl();
			new CreateDb(_db).TableCreate(tbl);

			foreach (NetSeter.WSANAMESPACE_INFO p in info)
			{
				Sql<NamespaceProvidersTbl> s = new Sql<NamespaceProvidersTbl>(_db);
				s.AddField(NamespaceProvidersTbl.Description_LTH, p.lpszIdentifier);
				s.AddField(NamespaceProvidersTbl.Active_LTH, p.fActive);
				s.AddField(NamespaceProvidersTbl.NamespaceID, (int)p.dwNameSpace);

				// Enum ToString gives the bare digits when no member has that value. TryParse
				// detects this, so a value of 99 with no member is stored as "Unknown value: 99",
				// and only named values go through Language.Append.
				string text = ((NamespaceProvidersTbl.NameSpaceType)(int)p.dwNameSpace).ToString();

				int dummy;
				if (Int32.TryParse(text, out dummy))
				{
					text = "Unknown value: " + text;
				}
				else
				{
					text = Language.Append(text);
				}
				s.AddField(NamespaceProvidersTbl.NamespaceID_LTHD, text);
				s.AddField(NamespaceProvidersTbl.ProviderID_LTH, p.NSProviderId.ToString());
				s.AddField(NamespaceProvidersTbl.Version_LTH, (int)p.dwVersion);
				s.Insert();
			}
		}

		/// <summary>
		/// Field order sets the view's column order. Both views are filed under
		/// Network_LT\Commands_LT with this object's name.
		/// </summary>
		private void WriteViews()
		{
			Sql sql1 = new Sql(_db, ProtocolProvidersTbl.ToString());
			sql1.AddField(ProtocolProvidersTbl.EntryID_LTH);
			sql1.AddField(ProtocolProvidersTbl.Description_LTH);
			sql1.AddField(ProtocolProvidersTbl.ProviderID_LTH);
			sql1.AddField(ProtocolProvidersTbl.EntryID_LTH);
			sql1.AddField(ProtocolProvidersTbl.Version_LTH);
			sql1.AddField(ProtocolProvidersTbl.AddressFamily_LTHD);
			sql1.AddField(ProtocolProvidersTbl.MaxLength_LTH);
			sql1.AddField(ProtocolProvidersTbl.MinLength_LTH);
			sql1.AddField(ProtocolProvidersTbl.SocketType_LTHD);
			sql1.AddField(ProtocolProvidersTbl.Protocol_LTHD);
			sql1.AddField(ProtocolProvidersTbl.ChainLength_LTH);

			new ScGridView(sql1, new ObjectName(this), "Network_LT\\Commands_LT\\ProtocolProviders_LT").Write(_db);

			Sql sql2 = new Sql(_db, NamespaceProvidersTbl.ToString());
			sql2.AddField(NamespaceProvidersTbl.Description_LTH);
			sql2.AddField(NamespaceProvidersTbl.ProviderID_LTH);
			sql2.AddField(NamespaceProvidersTbl.NamespaceID_LTHD);
			sql2.AddField(NamespaceProvidersTbl.Active_LTH);
			sql2.AddField(NamespaceProvidersTbl.Version_LTH);

			new ScGridView(sql2, new ObjectName(this), "Network_LT\\Commands_LT\\NamespaceProviders_LT").Write(_db);
		}
	}
}
