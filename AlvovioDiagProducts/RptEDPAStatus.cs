/*
 * Runs diagnostics on the endpoint agent and reports each check as a test row. Run calls four
 * checks in order: the EDPA service state, the required driver states, the agent's TCP
 * connections, and known failures found in the agent log. It then picks the title key from the
 * reporter's overall status. The driver check builds version-specific driver names from the
 * recorded EDPA version. The connection check finds the agent process id and lists its TCP rows,
 * storing the remote endpoint of an established connection as the LogonServer variable. The log
 * check reads edpa0.log under the EDPA.InstallPath mapping written by the EDPA plug-in.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Os;
using System.Data;


namespace Alvovio.Diag.Products      
    {
    	public class RptEDPAStatus : Reporter
		{
			public override 	SdProdScanTbl.CategoryType		Category
			{
	    	    get { return SdProdScanTbl.CategoryType.Diagnostics; }
    		}
	    	public override 	String		ShortName
		    {
			    get    { return "EDPA"; }
	    	}

        /// <summary>
        /// Overview.
        /// </summary>
        public override 	String		Overview
		    {
			    get    { return string.Empty; }
	    	}

        /// <summary>
        /// Problem.
        /// </summary>
        public override 	String		Problem
		    {
			    get    { return string.Empty; }
	    	}

        /// <summary>
        /// Title returns this field. Run sets it after the checks, so a Title read before Run
        /// always gives the non-error key.
        /// </summary>
        String _Title = "EDPAStatus_LT";
        public override 	String		Title
		    {
			    get    { return this._Title; }
	    	}

        public override List<RptKb> RptKbList
		{
		    get { 
                // A new list with one knowledge-base entry is built on every read. The entry's
                // parent object is named "DLP".
                ObjectName parent = new ObjectName(this, "DLP");
                List<RptKb> rptKbs = new List<RptKb>();                
                rptKbs.Add(new RptKb("EDPAKBStatus_LT", parent, 0, "Agent Status Troubleshooting", "http://support.example/business/support/index?page=content&id=TECH186331"));
                return rptKbs; 
            }
		}

			public override SdCmdTbl.Status Run() {

                ChkServiceStatus();
                ChkDriverStatus();
                ChkServerConnection();
                ChkAgentStatusinLogs();
                // The reporter's Status is read only after all four checks have added their tests.
                // The title switches to the error key unless that status is Ok.
                if (Status == SdRptTbl.StatusType.Ok)
                {
                    this._Title = "EDPAStatus_LT";
                }
                else
                {
                    this._Title = "EDPAStatusErr_LT";
                }
				// Run reports Completed even when checks fail; failures show up only through the
				// test statuses and the title.
				return SdCmdTbl.Status.Completed;
			}


            private void ChkServiceStatus()
            {
                // The service is looked up by the EDPA short name, and every state except Running
                // is reported as Broken.
                ServiceTbl.ServiceStatus serviceStatus = ServiceInfo.LookupServiceStatus( Db, EDPA.ProductShortName ); //EDPA
                SdRptTbl.StatusType testStatus = SdRptTbl.StatusType.Diag;
                if ( serviceStatus == ServiceTbl.ServiceStatus.Running )
                {
                    testStatus = SdRptTbl.StatusType.Ok;
                } else {
                    testStatus = SdRptTbl.StatusType.Broken;
                }
                // The test text carries the string key and the service state name, separated by
                // "|".
                AddTest( new RptTestSingleCol("EDAPA Service Status", testStatus, "| EDPAServiceStatus_LT|" + serviceStatus.ToString()));
            }

            private void ChkDriverStatus()
            {
                RptTestMultipleCol DriverTest = new RptTestMultipleCol("EDPA Driver Status", "EDPA Driver Status", new List<TestColHeader>(new TestColHeader[] { new TestColHeader("Driver Name"), new TestColHeader("State") }));
                DriverTest.Status = SdRptTbl.StatusType.Diag;
                DriverTest.Title = "Some of the drivers are not installed or not running";
                AddDriverStatus(DriverTest, "vfsmfd");
                AddDriverStatus(DriverTest, "vrtam");
                String version = SdProd.GetVersion(Db, EDPA.ProductShortName);
                // The version string is split on dots to build the driver name suffix; the third
                // and later parts are ignored.
                String[] split =  version.Split(new char[]{'.'});
                String versionSuffix;
                // A non-zero minor part is appended to the major part: "11.1.2" gives "111", so
                // the driver is "tdifd111". "12.0" or "12" gives just "12", so the driver is
                // "tdifd12".
                if (split.Length >=2 && split[1].CompareTo("0") != 0)
                {
                    versionSuffix = split[0] + split[1];
                }
                else
                {
                    versionSuffix = split[0] ;

                }
                String tdifdName = "tdifd" + versionSuffix;
                AddDriverStatus(DriverTest, tdifdName);
                SdVersion ver = new SdVersion(SdVersion.Type.UMR, SdProd.GetVersion(Db, EDPA.ProductShortName));
                // Versions from 11.1 upward also require an SFsCtrx driver with the same suffix,
                // for example "SFsCtrx111".
                if (SdVersion.IsResultGreaterThanOrEqual(ver.CompareTo("11.1")))
                {
                    tdifdName = "SFsCtrx" + versionSuffix;
                    AddDriverStatus(DriverTest, tdifdName);

                }
                AddTest(DriverTest);
                // Reads the status of this table after AddTest.
                if (DriverTest.Status == SdRptTbl.StatusType.Broken)
                {
                    DriverTest.Title = "Some of the required drivers are not installed";
                }
                else if (DriverTest.Status == SdRptTbl.StatusType.ReadError)
                {
                    DriverTest.Title = "Some of the required drivers are not running";
                }
                else
                {
                    DriverTest.Title = "All the required drivers are installed and running";
                }
            }

            /// <summary>
            /// Each call keeps the worst table status so far: Broken over ReadError over Ok.
            /// </summary>
            private void AddDriverStatus(RptTestMultipleCol DriverTest, String DriverName)
            {
                ServiceTbl.ServiceStatus driverStatus = ServiceInfo.LookupServiceStatus(Db, DriverName);
                SdRptTbl.StatusType testStatus;
                if (driverStatus == ServiceTbl.ServiceStatus.NotFound)
                {
                    testStatus = SdRptTbl.StatusType.Broken;

                }
                else if (driverStatus == ServiceTbl.ServiceStatus.Running)
                {
                    testStatus = SdRptTbl.StatusType.Ok;
                }
                else
                {
                    testStatus = SdRptTbl.StatusType.ReadError;
                }
                // The table starts as Diag, so the first driver always sets it. Then Broken
                // overrides anything, and an Ok table takes any new value. Example: vfsmfd Running
                // gives Ok, vrtam stopped gives ReadError, and a missing tdifd driver gives
                // Broken.
                if (testStatus == SdRptTbl.StatusType.Broken || DriverTest.Status == SdRptTbl.StatusType.Diag || DriverTest.Status == SdRptTbl.StatusType.Ok)
                    DriverTest.Status = testStatus;
                String status = driverStatus.ToString();

                // Each driver gets its own row with its own status, whatever status the table
                // keeps.
                DriverTest.AddTestRow(new TestRow(testStatus, new String[] { DriverName, status }));
            }

            private void ChkServerConnection()
            {
                try 
                {          
                    Sql<ProcessTbl> sql = new Sql<ProcessTbl>(Db);     
                    sql.AddFields(ProcessTbl.ProcessID_LTH);
                    sql.Where.And<String>(ProcessTbl.ProcessName_LTH, SqlWhere.Operator.Eq, "edpa");
                    // The process id of the process named "edpa" is read and then used to filter
                    // the network rows to that process's TCP entries.
                    int pid = sql.ExecuteScalar<int>();
                    Sql<NetworkRowTbl> sql1 = new Sql<NetworkRowTbl>(Db);
                    sql1.AddFields(new Field[] { NetworkRowTbl.Protocol_LTH, NetworkRowTbl.State_LTHD, NetworkRowTbl.LocalAddress_LTH, NetworkRowTbl.LocalPort_LTH, NetworkRowTbl.RemoteAddress_LTH, NetworkRowTbl.RemotePort_LTH });
                    sql1.Where.And<String>(NetworkRowTbl.ProcessId_LTH, SqlWhere.Operator.Eq, pid.ToString());
                    sql1.Where.And<String>(NetworkRowTbl.Protocol_LTH, SqlWhere.Operator.Eq, "TCP");
                    DataTable network = sql1.ExecuteRows( DbException.Throw.All );                
                    if (network != null && network.Rows.Count > 0)
                    {
                        RptTestMultipleCol table = new RptTestMultipleCol("Network connection", "Network connection status", new List<TestColHeader>(
                            new TestColHeader[] { new TestColHeader("Protocol"), new TestColHeader("State"), new TestColHeader("Local Address : Port"), new TestColHeader("Remote Address : Port") }));
                        table.Status = SdRptTbl.StatusType.Diag;
                        table.Title = "Endpoint Agent connected to Endpoint Server";
                        // The columns are read by position, in the order of the AddFields list:
                        // protocol, state, local address, local port, remote address, remote port.
                        foreach (DataRow r in network.Rows)
                        {
                            TestRow row = new TestRow();
                            String[] values = new String[]{r[0].ToString(), r[1].ToString(), 
                        String.Format("{0}:{1}", r[2].ToString(), r[3].ToString()), String.Format("{0}:{1}", r[4].ToString(), r[5].ToString())};
                            // Only the state key "Established_LT" counts as connected. Any other
                            // state marks both the row and the whole table Broken.
                            if (values[1].CompareTo("Established_LT") == 0)
                            {
                                row.Status = SdRptTbl.StatusType.Ok;
                                // The remote "address:port" is stored as LogonServer. With several
                                // established rows, the last one read is the value kept.
                                new SdProdVar("EDPA", "LogonServer", SdProdVarTbl.ValueType.Str, values[3]).Write(Db);

                            }
                            else
                            {
                                row.Status = SdRptTbl.StatusType.Broken;
                                table.Status = SdRptTbl.StatusType.Broken;
                            }
                            row.AddValues(values);
                            table.AddTestRow(row);
                        }
                        // The table is marked Ok after its rows unless some row is broken.
                        if (table.Status != SdRptTbl.StatusType.Broken)
                            table.Status = SdRptTbl.StatusType.Ok;
                        AddTest(table);
                    }
                    else
                    {
                        // A query that returns no TCP rows is reported as Broken, not as
                        // unverified.
                        AddTest(new RptTestSingleCol("Server Connection", SdRptTbl.StatusType.Broken, "No connection with Endpoint Server."));
                    }
                }
                catch (Exception )
                {
                    // Any exception during the queries is reported as Diag, meaning the connection
                    // could not be checked rather than that it failed.
                    AddTest(new RptTestSingleCol("Server Connection", SdRptTbl.StatusType.Diag, "Connection with server could not be verfied"));
                }            

            }


            private void ChkAgentStatusinLogs()
            {
                // The log path is the mapped EDPA install folder followed by "\edpa0.log". If the
                // mapping is empty, the path is just "\edpa0.log".
                string EDPALogPath = FsRegMap.GetPath(Db, EDPA.ProductShortName + ".InstallPath");
                EDPALogPath = EDPALogPath + @"\edpa0.log";
                AgentStatusLogParser logParser = new AgentStatusLogParser(EDPALogPath);

                AgentAuthenticationLC authenticationLC = new AgentAuthenticationLC();
                authenticationLC.TestID = "AuthenticationFailure";
                logParser.AddTestCondition(authenticationLC);

             

                logParser.Execute();

                foreach (SdLogCondition condition in logParser.GetTests())
                {
                    // Each condition's result code is cast straight to a report status, so the
                    // conditions must use result codes that match the report's status values.
                    AddTest(new RptTestSingleCol(condition.TestID, (SdRptTbl.StatusType)condition.ResultCode, condition.ResultText));
                }
            }
		}
	}
