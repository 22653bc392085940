/*
 * Probes each configured manager's web endpoint in parallel and stores one result per tested
 * manager. The constructor loads and sorts the managers, wraps each in a ManagerTest, and runs
 * DoSecarsTest for each on a pool of 10 workers, waiting up to 30 seconds before cancelling.
 * DoSecarsTest picks HTTP, HTTPS or both from the manager's protocol and claims each address and
 * port pair once through the shared AddyPorts list. It then calls theSecarsTest, which fetches a
 * fixed URL and compares the trimmed body with an expected reply. Results are read back under each
 * ManagerTest's lock and written to the database in manager order.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
	public class SecarsTest
	{
        public List<EPClientManager> Managers { get; private set; }
        public List<EPClientSecarsTest> Tests { get; private set; }

        private Db dB;
        private List<string> AddyPorts;
        private List<ManagerTest> ManagerTests;

        /// <summary>
        /// Per-manager slot shared between a worker thread and the constructor; result is written
        /// and read under a lock on the instance.
        /// </summary>
        private class ManagerTest
        {
            public EPClientManager manager;
            public int port;
            public EPClientSecarsTest result; 

            public ManagerTest(EPClientManager m)
            {
                manager = m;
            }            
        }

        public SecarsTest( Db db, EPClientManagerTbl.Derivation derivation )
		{
            dB = db;
            Managers = EPClientManager.LookupForSecarsTest(db, derivation);
            // Managers are sorted by resolved address, ignoring case, so Tests are written in that
            // order.
            Managers.Sort(delegate(EPClientManager a, EPClientManager b)
            {
                return StringComparer.InvariantCultureIgnoreCase.Compare(a.ResolvedIP, b.ResolvedIP);
            });
            Tests = new List<EPClientSecarsTest>();
            AddyPorts = new List<string>();
            SymThreadPool pool = new SymThreadPool(10);
            ManagerTests = Managers.ConvertAll(delegate(EPClientManager manager)
            {
                return new ManagerTest(manager);
            });

            foreach (ManagerTest test in ManagerTests)
            {
                // Copied into a loop-local variable so that each delegate captures its own
                // ManagerTest rather than the shared loop variable.
                ManagerTest threadlocal_manager = test;
                pool.Begin(
                    delegate(SymThreadPool p)
                    {
                        DoSecarsTest(threadlocal_manager);
                    });                               
            }

            // Wait takes milliseconds, so 30000 is 30 seconds; managers whose result has not been
            // set by the time it is read below are left out of Tests.
            if (!pool.Wait(30000))
            {
                pool.Cancel();
            }

            foreach( ManagerTest test in ManagerTests )
            {
                lock (test)
                {
                    if ( test.result != null )
                        Tests.Add(test.result);
                }
            }

            Tests.ForEach(delegate(EPClientSecarsTest test)
            {
                test.Write(dB);
            });
        }

        private void DoSecarsTest(ManagerTest manager_test)
        {
            EPClientManager manager = manager_test.manager;
            
            // An empty ResolvedIP skips the manager, so it gets no result.
            if( manager.ResolvedIP != string.Empty)
            {
                if( manager.Protocol == EPClientManagerTbl.Protocol.HTTP || manager.Protocol == EPClientManagerTbl.Protocol.Both )
                {
                    if(IsNewAddress(manager.ResolvedIP, manager.HttpPort))
                    {
                        lock ( manager_test )
                        {
                            manager_test.port = manager.HttpPort;
                        }
                        theSecarsTest("http://", manager_test);                 
                    }                
                }

                // With Both, the HTTPS run overwrites port and result, so only the HTTPS outcome
                // is kept for this manager.
                if (manager.Protocol == EPClientManagerTbl.Protocol.HTTPS || manager.Protocol == EPClientManagerTbl.Protocol.Both)
                {
                    if (IsNewAddress(manager.ResolvedIP, manager.HttpsPort))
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

        /// <summary>
        /// The key is the lower-cased address plus a pipe and the port; for example, Host.A with
        /// 8014 gives host.a|8014. The first caller to add a key wins, so a later manager with the
        /// same pair is not tested for it.
        /// </summary>
        private bool IsNewAddress(string address, int port)
        {
            bool isNew = true;
            string index = address.ToLowerInvariant() + '|' + port.ToString();
            lock( AddyPorts )
            {
                if (AddyPorts.Contains(index))
                {
                    isNew = false;
                }
                else 
                {
                    AddyPorts.Add(index);
                }
            }

            return isNew;
        }

        private void theSecarsTest(string protocol, ManagerTest manager_test)
        {
            EPClientManager manager = manager_test.manager;
            string address = manager.ResolvedIP;

            string addr = address;
            // An address containing a colon is bracketed, so ::1 becomes [::1] and the port suffix
            // stays separate.
            if (addr.Contains(":"))
                addr = "[" + addr + "]";

            int port = manager_test.port;

            EPClientSecarsTestTbl.ResultType resulttype = EPClientSecarsTestTbl.ResultType.Failed;


            string requeststring = protocol + addr + ":" + port + "/secars/secars.dll?hello,secars";
            string response = WebRequestandResponse(requeststring);
            // Any other body, including the Error text returned on failure, leaves the result as
            // Failed.
            if (response.Trim().Equals("<body><h1>OK.</h1>"))
                resulttype = EPClientSecarsTestTbl.ResultType.OK;


            EPClientSecarsTest result = new EPClientSecarsTest(address, port,response,resulttype);
            lock (manager_test)
            {
                    manager_test.result = result;
            }

        }

        //Sends the passed-in request and returns the response text.
        private string WebRequestandResponse(string httpRequest)
        {
            // Reads the body in 8192-byte chunks, decoding each chunk as ASCII and appending it
            // until Read returns 0; any exception returns Error: plus its message instead of
            // throwing.
            StringBuilder htmlbuild = new StringBuilder();
            byte[] buf = new byte[8192];

            try
            {
                HttpWebRequest Req = (HttpWebRequest)WebRequest.Create(httpRequest);
                HttpWebResponse Res = (HttpWebResponse)Req.GetResponse();
                Stream Receive = Res.GetResponseStream();
                string httpResponse = String.Empty;
                int count = 0;
                do
                {
                    // Fill the 8K buffer with data.
                    count = Receive.Read(buf, 0, buf.Length);

                    if (count != 0)
                    {
                        // Translate from bytes to ASCII text.
                        httpResponse = Encoding.ASCII.GetString(buf, 0, count);

                        // Continue building the string.
                        htmlbuild.Append(httpResponse);
                    }
                } while (count > 0); // Any more data to receive?
            }
            catch (Exception ex)
            { 
                string httpResponse = "Error: " + ex.Message;
                return httpResponse;
            }

            return htmlbuild.ToString();
        }            
	}
}
