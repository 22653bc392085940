using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{ 
    /// <summary>
    /// Resolves each DNS-named manager to IP addresses and records the results, or the lookup
    /// error, in the database during construction.
    /// </summary>
    public class DNSIPAddress
    {
        public List<EPClientManager> Managers { get; private set; }
        private List<EPClientManager> AdditionalManagers;

        // Compare by Address or DNSIPAddress, since AdditionalManagers can have
        // the same Address but contain different DNSIPAddress
        private int CompareManagerAddresses(EPClientManager a, EPClientManager b)
        {
            // Null addresses compare as empty strings so sorting never throws on a manager without
            // an address or IP.
            int result = StringComparer.InvariantCultureIgnoreCase.Compare(a.Address ?? "", b.Address ?? "");
            if (result == 0)
            {
                result = StringComparer.InvariantCultureIgnoreCase.Compare(a.DNSIPAddress ?? "", b.DNSIPAddress ?? "");
            }
            return result;
        }

        // Sort managers list by Address rather than DNSIPAddress
        // Managers list contains duplicates addresses when host has multiple IP addresses
        // We need to output the managers list sorted by Address so they appear grouped together
        public List<EPClientManager> GetAllResults()
        {
            // Copies Managers so sorting does not reorder the public list.
            List<EPClientManager> result = new List<EPClientManager>(Managers);
            result.AddRange(AdditionalManagers);
            result.Sort(CompareManagerAddresses);
            return result;
        }

        public DNSIPAddress(Db db)
        {
            // Get client managers from database
            Managers = EPClientManager.LookupByAddressType(db, EPClientManagerTbl.AddressType.DNSName);
            AdditionalManagers = new List<EPClientManager>();

            // Perform DNS lookups on all managers in parallel using thread pool
            SymThreadPool tp = new SymThreadPool(10);
            foreach (EPClientManager item in Managers)
            {
                // Copies the loop variable so each lambda captures its own manager.
                EPClientManager threadlocal_manager = item;
                tp.Begin(p => LookupDns(threadlocal_manager));
            }
            // Lookups still running after the timeout can keep writing; the locks below keep each
            // manager consistent while it is saved.
            tp.Wait(30000);

            // Update database with results from DNS lookups
            // Update manager with IP address after successful lookup
            // Update manager with error message and return value after unsuccessful lookup
            foreach (EPClientManager manager in Managers)
            {
                // Locks so LookupDns won't modify manager while we update db
                lock (manager)
                {
                    // Only managers that got an IP or an error are updated; the others keep their
                    // stored values.
                    UpdateManager(db, manager);
                }
            }

            // Write additional managers to db
            lock (AdditionalManagers)
            {
                // Extra IPs are written as new rows, while the first IP updates the existing row
                // by RowId.
                AdditionalManagers.ForEach(manager => manager.Write(db));
            }
        }

        private void UpdateManager(Db db, EPClientManager manager)
        {
            var fields = new List<Field>();
            // A successful IP takes priority; error fields are written only when no IP was set.
            if (!string.IsNullOrEmpty(manager.DNSIPAddress))
            {
                fields.Add(EPClientManagerTbl.DNSIPAddress_LTH);
            }
            else if (manager.DNSErrorMessage != null)
            {
                fields.Add(EPClientManagerTbl.DNSErrorMessage_LTH);
                fields.Add(EPClientManagerTbl.DNSErrorValue_LTH);
            }
            else
            {
                return; // DNS lookup succeeded but didn't return any results
            }

            var where = new SqlWhere();
            where.And(EPClientManagerTbl.RowId, SqlWhere.Operator.Equal, manager.RowId);
            manager.Update(db, fields, where);
        }

        private void LookupDns(EPClientManager manager)
        {
            try
            {
                // Throws SocketException when resolution fails; any other exception is swallowed
                // below and leaves the manager unchanged.
                var addresses = Dns.GetHostAddresses(manager.Address);

                int i = 0;
                foreach (var address in addresses)
                {
                    ++i;

                    // Every IP address found gets its own record in the database
                    // Duplicate Address with different address number where 1 is default
                    if (i > 1)
                    {
                        // Clones the connection settings so each extra IP appears as a full
                        // manager entry; for example, three addresses give one updated row and two
                        // new ones.
                        var newManager = new EPClientManager(manager.ServerListName, manager.PriorityBlockName, manager.Address, manager.HttpPort, manager.HttpsPort, manager.HttpsVerifyCA, manager.VerifySignatures);
                        newManager.DNSIPAddress = address.ToString();
                        lock (AdditionalManagers)
                        {
                            AdditionalManagers.Add(newManager);
                        }
                    }
                    else
                    {
                        // Update and lock the client manager object if multiple IP addresses are returned
                        // so managers will not be written to database until they are all updated
                        lock (manager)
                        {
                            manager.DNSIPAddress = address.ToString();
                        }
                    }
                }
            }
            catch (SocketException ex)
            {
                // Lock manager so managers won't be written to database until they are all updated
                lock (manager)
                {
                    manager.DNSErrorMessage = ex.Message;
                    // ErrorCode is the socket error number, stored beside the message so the
                    // reason can be matched later.
                    manager.DNSErrorValue = ex.ErrorCode;
                }
            }
            catch
            {
            }
        }
    }
}
