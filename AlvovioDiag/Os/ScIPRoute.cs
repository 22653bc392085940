using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Process = System.Diagnostics.Process;

namespace Alvovio.Diag.Os

{
    /// <summary>
    /// Class that collects Route information
    /// </summary>
    public class ScIPRoute : Collector
    {
        
        /// <summary>
        /// Base class method. Used by the framework to execute this collector command class
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            // IPv4 and IPv6 routes share one transaction. Both methods swallow their own
            // exceptions, so a failure in either only leaves its routes out.
            Sql.TransactionBegin(Db);
            GetIPv4RouteOutput();
            GetIPv6RouteOutput();
            Sql.TransactionEnd(Db);
            return SdCmdTbl.Status.Success;
        }

        /// <summary>
        /// Adds route information to the database
        /// </summary>
        private void add_to_DB()
        {
            // Turns the shared dictionary into one IPRoute row and then empties it. Keys not
            // listed below are ignored. Callers must add each key at most once per row, since
            // Dictionary.Add throws on a duplicate. If a conversion below throws, Clear is not
            // reached here; the caller's catch empties the dictionary.
            IPRoute IPRoute = new IPRoute();
            //insert values into DB
            foreach (KeyValuePair<string, string> pair in dictionary)
            {
                switch (pair.Key.ToString())
                {
                    case "Protocol":
                        IPRoute.Protocol = pair.Value;
                        break;
                    case "Destination":
                        IPRoute.Destination = pair.Value;
                        break;
                    case "Netmask":
                        IPRoute.Netmask = pair.Value;
                        break;
                    case "Gateway/Interface Name:":
                        IPRoute.NextHop = pair.Value;
                        break;
                    case "Interface Index:":
                        IPRoute.InterfaceIndex = Convert.ToInt32(pair.Value);
                        break;
                    case "RoutingProtocol:":
                        IPRoute.RoutingProtocol = getRoutingProtocol(pair.Value);
                        break;
                }
            }
            IPRoute.Write(Db);
            dictionary.Clear();
        }

        /// <summary>
        /// This function is to get IPv6 Route information
        /// </summary>
        private void GetIPv6RouteOutput()
        {
            Process netsh = new Process
            {
                StartInfo = { FileName = "netsh.exe",
                              Arguments = "interface ipv6 show route verbose",
                              UseShellExecute = false,
                              RedirectStandardOutput = true,
                              CreateNoWindow = true}
            };
            try
            {
                netsh.Start();

                // Output is read to the end before WaitForExit, so netsh cannot block on a full
                // redirected pipe while this method waits.
                ParseRoutes(netsh.StandardOutput);

                netsh.WaitForExit();
            }
            catch (Exception)
            {
            }

        }
        
        /// <summary>
        /// Splits a line at the first two consecutive characters that are each a space or colon.
        /// For "Destination Prefix:  ::/0" the key is "Destination Prefix:" and the value "::/0".
        /// The colons inside the value do not matter because the first pair wins. Returns null when
        /// no such pair occurs.
        /// </summary>
        private static KeyValuePair<string, string>? ScanLabel(string line)
        {
            int pos = 0;
            int nspaces = 0;
            foreach (char c in line)
            {
                nspaces = (c == ' ' || c == ':') ? (nspaces + 1) : 0;
                if (nspaces >= 2)
                {
                    return new KeyValuePair<string, string>(line.Substring(0, pos).Trim(), line.Substring(pos + 1).Trim());
                }
                else
                {
                    ++pos;
                }
            }
            return null;
        }

        /// <summary>
        /// This function parse the inputs from netsh command
        /// </summary>
        /// <param name="netshOutput">IPv6 netsh output stream</param>
        /// <returns>List of objects containing IPv6 Route Information</returns>
        private List<Ipv6Route> ParseRoutes(System.IO.StreamReader netshOutput)
        {
            string line;
            bool routeStarted = false;
            int atLeastEmptyLinecount = 0;
            Ipv6Route route = new Ipv6Route();
            List<Ipv6Route> routes = new List<Ipv6Route>();
            try
            {
                while ((line = netshOutput.ReadLine()) != null)
                {
                    if (line.Trim().Equals(""))
                    {
                        atLeastEmptyLinecount++;

                        // Two blank lines in a row close a route block. The count resets on any
                        // non-blank line.
                        if (2 == atLeastEmptyLinecount)
                        {
                            routes.Add(route);
                            route = new Ipv6Route();
                            routeStarted = false;
                        }
                    }
                    else
                    {
                        atLeastEmptyLinecount = 0;
                    }

                    KeyValuePair<string, string>? pair = ScanLabel(line);
                    if (pair.HasValue)
                    {
                        var key = pair.Value.Key;
                        var val = pair.Value.Value;
                     
                        if (_mapper.ContainsKey(key))
                        {   
                            if (key.Equals("Destination Prefix:"))
                            {
                                // A prefix such as "fe80::/64" becomes Destination "fe80::" and
                                // Netmask "/64". A prefix without a slash throws here, and the
                                // catch below ends parsing.
                                var prefix = val.Split('/');
                                dictionary.Add("Destination", prefix[0]);
                                dictionary.Add("Netmask", "/" + prefix[1]);
                            }
                            else
                            {
                                dictionary.Add(key, val);
                            }
                            // The gateway line completes a row, so the prefix and interface index
                            // lines must come before it in each block. IPv6 rows get no
                            // RoutingProtocol key.
                            if (key == "Gateway/Interface Name:")
                            {
                                dictionary.Add("Protocol", "IPv6");
                                add_to_DB();
                            }

                            _mapper[key](route, val);
                            routeStarted = true;
                        }
                    }
                }
            }
            catch (Exception) {
            }
            // Keys of an unfinished or failed block are dropped so that the next run starts empty.
            dictionary.Clear();
            if (routeStarted)
                routes.Add(route);

            return routes;
            
        }
        
        /// <summary>
        /// Static, so it is shared by every ScIPRoute instance and call. Anything left from one row
        /// is seen by the next.
        /// </summary>
        static Dictionary<string, string> dictionary = new Dictionary<string, string>();

        /// <summary>
        /// Its keys also act as the filter for which netsh labels are kept.
        /// </summary>
        static readonly IDictionary<string, System.Action<Ipv6Route, string>> _mapper
                   = new Dictionary<string, System.Action<Ipv6Route, string>>() {
                                                                {"Destination Prefix:", (r, s) => r.DestinationPrefix = s},
                                                                {"Interface Index:", (r, s) => r.SetInterfaceIndex(s)},
                                                                {"Gateway/Interface Name:", (r, s) => r.InterfaceName = s}
                                                           };

        /// <summary>
        /// This function convert the IPv4 Routing Protocol value into user readable format
        /// </summary>
        /// <param name="route">Routing Protocol value</param>
        /// <returns>User-readable format of the routing protocol</returns>
        private static String getRoutingProtocol(string route)
        {
            
                // Convert.ToUInt32 throws on a non-numeric or negative string. Values 0 to 14 map
                // to names, for example "13" gives "OSPF". Any other value gives an empty string.
                uint IPv4RoutingProtocol = Convert.ToUInt32(route);
                String RoutingProtocol = String.Empty;
                switch (IPv4RoutingProtocol)
                {
                    case 0: RoutingProtocol = "Other";
                        break;
                    case 1: RoutingProtocol = "Local";
                        break;
                    case 2: RoutingProtocol = "Interface";
                        break;
                    case 3: RoutingProtocol = "Static (Network management)";
                        break;
                    case 4: RoutingProtocol = "ICMP redirect";
                        break;
                    case 5: RoutingProtocol = "EGP";
                        break;
                    case 6: RoutingProtocol = "GGP";
                        break;
                    case 7: RoutingProtocol = "Hellospeak";
                        break;
                    case 8: RoutingProtocol = "RIP";
                        break;
                    case 9: RoutingProtocol = "IS-IS";
                        break;
                    case 10: RoutingProtocol = "ES_IS";
                        break;
                    case 11: RoutingProtocol = "IGRP/EIGRP";
                        break;
                    case 12: RoutingProtocol = "BBN";
                        break;
                    case 13: RoutingProtocol = "OSPF";
                        break;
                    case 14: RoutingProtocol = "BGP";
                        break;
                }

            return RoutingProtocol;
        }

        /// <summary>
        /// This function is to get IPv4 Route information
        /// </summary>
        private void GetIPv4RouteOutput()
        {
            try
            {
                ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(@"root\CIMV2",
                                                                                     "SELECT * FROM Win32_IP4RouteTable");
                
                // Each property is converted with ToString, so a null property throws. The catch
                // then ends the loop, with the remaining routes unread, and empties the partly
                // filled dictionary.
                foreach (ManagementObject GetIPv4InfoObj in objSearcher.Get())
                {
                    dictionary.Add("Destination", GetIPv4InfoObj["Destination"].ToString());
                    dictionary.Add("Netmask", GetIPv4InfoObj["Mask"].ToString());
                    dictionary.Add("Interface Index:", GetIPv4InfoObj["InterfaceIndex"].ToString());
                    dictionary.Add("Gateway/Interface Name:", GetIPv4InfoObj["NextHop"].ToString());
                    dictionary.Add("Protocol", "IPv4");
                    dictionary.Add("RoutingProtocol:", GetIPv4InfoObj["Protocol"].ToString());
                    add_to_DB();
                }
            }
             catch (Exception) {
                 dictionary.Clear();
             }
        }
    }
}
