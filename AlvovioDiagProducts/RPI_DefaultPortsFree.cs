using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Recommendation Identifier: 
    /// Ports that should not be used by any other product
    /// </summary>
    public class RPI_DefaultPortsFree : Reporter
    {
        public RPI_DefaultPortsFree()
        {
            RptTitleList.AddRange( new RptTitle[] {
                new RptTitle(SdRptTbl.StatusType.Ok, "EPConsole_RPI_DefaultPortsFree_TitleOk_LT"),
                new RptTitle(SdRptTbl.StatusType.Warning, "EPConsole_RPI_DefaultPortsFree_TitleWarning_LT"),
                new RptTitle(SdRptTbl.StatusType.Error, "EPConsole_RPI_DefaultPortsFree_TitleError_LT"),
                new RptTitle(SdRptTbl.StatusType.None, "EPConsole_RPI_DefaultPortsFree_Title_LT")
                });
        }

        public override string ShortName { get { return "EPConsole"; } }
        public override SdProdScanTbl.CategoryType Category { get { return SdProdScanTbl.CategoryType.WhatIsChanging; } }

        public override string Overview
        {
            get
            {
                return "EPConsole_RPI_DefaultPortsFree_Overview_LT";
            }
        }

        public override string Problem
        {
            get
            {
                return string.Empty;
            }
        }

        public override List<RptKb> RptKbList
        {
            get
            {
                ObjectName objectName = new ObjectName(this, ShortName);
                List<RptKb> list = new List<RptKb>();
                list.Add(new RptKb("EPConsole_RPI_DefaultPortsFree_KBTitle_LT", objectName, 0, "EPConsole_RPI_DefaultPortsFree_KBPurpose_LT", "http://www.support.example/business/support/index?page=content&id=TECH163787"));
                return list;
            }
        }
     
        /// <summary>
        /// Always reports Ok; the findings are carried by the test rows that PortsFree adds.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            PortsFree();
            return SdCmdTbl.Status.Ok;
        }

        public struct PortStruct
        {
            public string portType;
            public int portNumber;
            public string portApp;
            public string portAppName;

            public PortStruct(string pType, int pNumber, string pApp, string pAppName)
            {
                portType = pType;
                portNumber = pNumber;
                portApp = pApp;
                portAppName = pAppName;
            }
        }
        

        /// <summary>
        /// New way, as of 12.1:
        /// Alvovio Endpoint Protection
        ///     46W12700 - tcp 8005 Tomcat shutdown
        ///     46W12700 - tcp 8014 Workflow ws-http (may go away, not documented into pub-public_port map in 11.x, future-proofing)
        /// Alvovio_AntiVirus_TCK_Downloader_Tomcat_Process
        ///     45465900 - tcp 8443/8445 Remote Console Logon
        ///     45465900 - tcp 9090 Tomcat Async exchange port
        ///     45465900 - tcp 8765 SymNotify Local Port
        /// CBS
        ///     45GU6200 - Internal Embedded Db
        /// UAC
        ///     45H3W900 - UAC Service
        ///     45H3W900 - UAC Service Https
        /// AWS
        ///     45GV5300 - Auth Local port
        /// Radius
        ///     45GV5300 - Radius port (ongoing discussions, may move to a different HTTPS dispatch path. not expected during RS2)
        /// SEPM
        ///     45GU6200 - Internal Embedded Db-v2
        /// </summary>
        readonly PortStruct[] DefaultPorts11_120 = new PortStruct[] {
                    new PortStruct("tcp", 8005, "semsvc", ""), // Tomcat
                    new PortStruct("tcp", 8443, "semsvc", ""), // HTTPS 
                    new PortStruct("tcp", 9090, "semsvc", ""), // TCK Async Comms
                    new PortStruct("tcp", 2638, "dbsrv9", ""), // dbsrv9.exe (connected user)
                    new PortStruct("udp", 1812, "w3wp", "Radius") // W3wp.exe
        };

        /// <summary>
        /// Same as DefaultPorts1212000 except the database process name; the release switch picks
        /// between them.
        /// </summary>
        readonly PortStruct[] DefaultPorts121 = new PortStruct[] {
                    new PortStruct("tcp", 8014, "httpd", ""), // Tomcat
                    new PortStruct("tcp", 8445, "httpd", ""), // Remote Console
                    new PortStruct("tcp", 8443, "semsvc", ""), // HTTPS 
                    new PortStruct("tcp", 9090, "semsvc", ""), // TCK Async Comms
                    new PortStruct("tcp", 8765, "semsvc", ""), // Java SymNotify Local Port
                    new PortStruct("tcp", 2638, "dbsrv11", "%s Embedded Database"), // dbsrv11.exe (connected user)
                    new PortStruct("udp", 1812, "httpd", ""), // Apache
                    new PortStruct("tcp", 8045, "semsvc", "") // Tomcat
        };

        readonly PortStruct[] DefaultPorts1212000 = new PortStruct[] {
                    new PortStruct("tcp", 8014, "httpd", ""), // Tomcat
                    new PortStruct("tcp", 8445, "httpd", ""), // Remote Console
                    new PortStruct("tcp", 8443, "semsvc", ""), // HTTPS 
                    new PortStruct("tcp", 9090, "semsvc", ""), // TCK Async Comms
                    new PortStruct("tcp", 8765, "semsvc", ""), // Java SymNotify Local Port
                    new PortStruct("tcp", 2638, "dbsrv12", "%s Embedded Database"), // dbsrv12.exe (connected user)
                    new PortStruct("udp", 1812, "httpd", ""), // Apache
                    new PortStruct("tcp", 8045, "semsvc", "") // Tomcat
        };

        /// <summary>
        /// Used when the product is not installed, so it holds the ports of every release, and one
        /// port may appear under several processes.
        /// </summary>
        readonly PortStruct[] DefaultPortsAll = new PortStruct[] {
                    new PortStruct("tcp", 8005, "semsvc", ""), // Tomcat Shutdown
                    new PortStruct("tcp", 8014, "httpd", ""), // httpd.exe workflow listener (11.0 semsvc), listener for service bus (12.1 httpd)
                    new PortStruct("tcp", 8045, "semsvc", ""), // Cloud java listener (12.1 (but only in 12.0.6000), changed to 8014 in 12.1.2)
                    new PortStruct("tcp", 8443, "semsvc", ""), // HTTPS - SEP 11.0 has this, but not sure that this is used for anything in 11.0 or 12.1
                    new PortStruct("tcp", 8445, "httpd", ""), // Remote Console httpd (12.1 httpd)
                    new PortStruct("tcp", 8765, "semsvc", ""), // Java SymNotify Local Port
                    new PortStruct("tcp", 9090, "semsvc", ""), // TCK Async Comms - SEP 11.0 has this, but not sure that this is used for anything in 11.0 or 12.1
                    new PortStruct("tcp", 2638, "dbsrv9", ""), // dbsrv9.exe (connected user)
                    new PortStruct("tcp", 2638, "dbsrv11", "%s Embedded Database"), // dbsrv11.exe (connected user)
                    new PortStruct("tcp", 2638, "dbsrv12", "%s Embedded Database"), // dbsrv12.exe (connected user)
                    new PortStruct("udp", 1812, "w3wp", "Radius"), // SEP 11.0 Radius port, w3wp.exe
                    new PortStruct("udp", 1812, "httpd", "")  // SEP 121 Radius port, httpd.exe
        };

        /// <summary>
        /// Every listening socket whose local port matches an entry in the chosen list adds one
        /// test row, so one socket can add several rows when a port is listed more than once, as
        /// 2638 and 1812 are in DefaultPortsAll.
        /// </summary>
        private void PortsFree ()
        {
            bool portsWarning = false;
            try
            {
                SqlWhere where = new SqlWhere().And<int>(NetworkRowTbl.StateI, SqlWhere.Operator.Equals, (int)NetworkRow.NetworkState.Listening);
                List<NetworkRow> rowList = new List<NetworkRow>(NetworkRow.LookupList(this.Db, where));

                foreach (NetworkRow networkRow in rowList)
                {
                    // ports set to not OK, unless they're on our list.
                    bool isOk = false; 

                    // this block determines what default port list to use
                    PortStruct[] portList = DefaultPortsAll;
                    // When the product is installed the list narrows to its major release; a
                    // release not named in the switch keeps DefaultPortsAll.
                    if ((SdProd.GetStatus(Db, "EPConsole") == SdProdTbl.ProductStatus.Installed))
                    {
                        // With the product installed, a port held by the expected process is
                        // reported as Information rather than Warning.
                        isOk = true; // ignore not on our list, as that's kind of irrelevant to SEP.
                        switch (EPConsole.Local.MajorRelease)
                        {
                            case EPConsole.MajorRelease.SEP_11_0:
                            case EPConsole.MajorRelease.SEP_12_0:
                                portList = DefaultPorts11_120;
                                break;
                            case EPConsole.MajorRelease.SEP_12_1:
                                portList = DefaultPorts121;
                                break;
                            case EPConsole.MajorRelease.SEP_12_1_2:
                                portList = DefaultPorts1212000;
                                break;
                        }
                    }

                    foreach (PortStruct port in portList)
                    {
                        if (port.portNumber == networkRow.LocalPort) // found open port in our list
                        {
                            // A row with process id 0 gets this placeholder, which matches no
                            // portApp and so always falls through to the Error branch.
                            string tempPortApp = "Unknown_LT";
                            if (networkRow.ProcessId != 0)
                            {
                                // Lowercased before the compare, and the expected names in the
                                // port lists are all lowercase, so a differently cased process
                                // name still matches.
                                tempPortApp = Tables.Process.LookupNameByPID(this.Db, networkRow.ProcessId).ToLower();
                            }

                            // Only the process name is compared; portType and portAppName are
                            // never checked, so a udp socket on 2638 counts the same as tcp.
                            if (tempPortApp.Equals(port.portApp))
                            {
                                if (isOk) // if SEP is installed (or if we didn't find more info)
                                {
                                    // these ports need to be free for SEP use.
                                    AddTest(new RptTestSingleCol("PortsFree", SdRptTbl.StatusType.Information, "EPConsole_RPI_DefaultPortsFree_PortsFree_Information_LT : Port " + networkRow.LocalPort + ", PID: " + networkRow.ProcessId + ", Process Name = " + tempPortApp));
                                }
                                else
                                {
                                    AddTest(new RptTestSingleCol("PortsFree", SdRptTbl.StatusType.Warning, "EPConsole_RPI_DefaultPortsFree_PortsFree_Warning_LT : Port " + networkRow.LocalPort + ", PID: " + networkRow.ProcessId + ", Process Name = " + tempPortApp));
                                    portsWarning = true;
                                }
                            }
                            else
                            {
                                // On a port listed more than once, the same socket matches one
                                // entry and misses the others, so it gets an Error row beside its
                                // Information or Warning row.
                                AddTest(new RptTestSingleCol("PortsFree", SdRptTbl.StatusType.Error, "EPConsole_RPI_DefaultPortsFree_PortsFree_Error_LT : Port " + networkRow.LocalPort + ", PID: " + networkRow.ProcessId + ", Process Name = " + tempPortApp));
                                portsWarning = true;
                            }
                        }
                    }
                }

                // Information rows leave portsWarning false, so the Ok row is added beside them
                // too, not only when no row was added.
                if (!portsWarning)
                {
                    // only want to add this if there were no warnings, errors or informationals ! (which means there are no entries, hense "Ok" as the status on the RPI)
                    AddTest(new RptTestSingleCol("PortsFree", SdRptTbl.StatusType.Ok, "EPConsole_RPI_DefaultPortsFree_PortsFree_Okay_LT"));
                }
             }
            catch (Exception)
            {
                // Any failure drops the whole report without an Ok row, and the rows already added
                // stay.
                return;
            }
        }
    }
}
