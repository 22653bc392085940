/*
 * Probes each manager returned by EPClientManager.LookupNoDNSErrorValue with a hello request to
 * its secars endpoint, then stores a pass or fail record per manager. The constructor does all the
 * work: it wraps each manager in a ManagerTest, runs the probes on a SymThreadPool built with 10,
 * waits, collects the results and writes them to the database. Workers share the AddyPorts list
 * under its own lock, and each ManagerTest under a lock on that object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.XPath;
using System.IO;
using System.Net;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Products;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
	public class SecarsTestOld
	{
		public List<EPClientManager> Managers { get; private set; }
		public List<EPClientSecarsTest> Tests { get; private set; }

		public SecarsTestOld(Db db)
		{
			dB = db;
			Managers = EPClientManager.LookupNoDNSErrorValue(db);
			Tests = new List<EPClientSecarsTest>();
			AddyPorts = new List<string>();

			//Create the list of managers and threading
			SymThreadPool threadpool = new SymThreadPool(10);
			ManagerTests = Managers.ConvertAll<ManagerTest>(
				delegate(EPClientManager manager)
				{
					return new ManagerTest(manager);
				}
			   );
			foreach (var manager_test in ManagerTests)
			{
				SymThreadPool.WorkFunction wf = delegate(SymThreadPool p)
				{
					DoSecarsTest(manager_test);
				};
				threadpool.Begin(wf);
			}

			// If Wait(30000) returns false, the pool is cancelled, and any manager still without a
			// result is counted as failed below.
			if (threadpool.Wait(30000) == false)
			{
				threadpool.Cancel();
			}

			foreach (var manager_test in ManagerTests)
			{
				lock (manager_test)
				{
					// A null result means no probe finished. The address was empty, the protocol
					// matched neither branch, each address and port pair was already claimed by
					// another manager, or the wait ran out. Such managers get a Fail record with
					// an empty response.
					if (manager_test.result != null)
					{
						Tests.Add(manager_test.result);
					}
					else
					{
						Tests.Add(new EPClientSecarsTest(manager_test.manager.Address, manager_test.port, "",
															EPClientSecarsTestTbl.ResultType.Fail));
					}
				}
			}

			Tests.ForEach(
				delegate(EPClientSecarsTest test)
				{
					test.Write(dB);
				}
			   );
		}

		private Db dB;
		private List<string> AddyPorts;

		private class ManagerTest
		{
			public ManagerTest(EPClientManager m)
			{
				manager = m;
				result = null;
			}
			public EPClientManager manager;
			public int port;
			public EPClientSecarsTest result;
		}

		List<ManagerTest> ManagerTests;

		private void DoSecarsTest(ManagerTest manager_test)
		{
			EPClientManager manager = manager_test.manager;

			if (manager.Address != String.Empty)
			{
				if (manager.Protocol == EPClientManagerTbl.Protocol.HTTP ||
					manager.Protocol == EPClientManagerTbl.Protocol.HTTP_HTTPS)
				{
					// With HTTP_HTTPS both probes run in turn on the same ManagerTest, so the
					// HTTPS port and result replace the HTTP ones and one record remains per
					// manager.
					if (IsNewAddress(manager.Address, manager.HttpPort))
					{
						// This lock and the others are ugly and unnecessary, but Code Analysis wants an access inside
						// a lock block.
						lock (manager_test)
						{
							manager_test.port = manager.HttpPort;
						}
						theSecarsTest("http://", manager_test);
					}
				}

				if (manager.Protocol == EPClientManagerTbl.Protocol.HTTPS ||
					manager.Protocol == EPClientManagerTbl.Protocol.HTTP_HTTPS)
				{
					if (IsNewAddress(manager.Address, manager.HttpsPort))
					{
						lock (manager_test)
						{
							manager_test.port = manager.HttpsPort;
						}
						theSecarsTest("https://", manager_test);
					}
				}
			}
		}


		private bool IsNewAddress(string address, int port)
		{
			bool isNewAddress = true;
			// The key joins address and port with no separator, so "host" and 8014 give
			// "host8014". A match means another probe already claimed this pair.
			string addyPort = address + port.ToString();
			lock (AddyPorts)
			{
				foreach (string oldAddy in AddyPorts)
				{
					if (addyPort.Equals(oldAddy))
						isNewAddress = false;
				}
				if (isNewAddress)
					AddyPorts.Add(addyPort);
			}
			return isNewAddress;
		}

		private void theSecarsTest(string protocol, ManagerTest manager_test)
		{
			string addy = manager_test.manager.Address;
			int port = manager_test.port;
			EPClientSecarsTestTbl.ResultType result = EPClientSecarsTestTbl.ResultType.Fail;
			string httpRequest = protocol + addy + @":" + port + @"/secars/secars.dll?hello,secars";
			string httpResponse = WebRequestandResponse(httpRequest);
			if (httpResponse.Trim().Equals("<body><h1>OK.</h1>"))
			{
				result = EPClientSecarsTestTbl.ResultType.Pass;
			}
			EPClientSecarsTest test = new EPClientSecarsTest(addy, port, httpResponse, result);

			lock (manager_test)
			{
				manager_test.result = test;
			}
		}


		private string WebRequestandResponse(string httpRequest)
		{
			StringBuilder sb = new StringBuilder();
			byte[] buf = new byte[8192];

			try
			{
				HttpWebRequest theHttpRequest = (HttpWebRequest)WebRequest.Create(httpRequest);
				HttpWebResponse theHttpResponse = (HttpWebResponse)theHttpRequest.GetResponse();

				Stream resStream = theHttpResponse.GetResponseStream();

				string tempString = string.Empty;
				Int32 count = 0;

				// The body is read in 8192-byte chunks, each decoded as ASCII, until Read returns
				// 0. Any exception returns "Error: " plus its message, which cannot match the OK
				// body and so becomes Fail.
				do
				{
					count = resStream.Read(buf, 0, buf.Length);
					if (count != 0)
					{
						tempString = System.Text.Encoding.ASCII.GetString(buf, 0, count);
						sb.Append(tempString);
					}
				}
				while (count > 0); // any more data to read?
			}
			catch (Exception e)
			{
				string err = "Error: " + e.Message;
				return err;
			}

			return sb.ToString();
		}
	}
}
