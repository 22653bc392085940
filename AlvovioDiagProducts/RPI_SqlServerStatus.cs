/*
 * Reports whether a supported Microsoft SQL Server and SQL client are installed. Run delegates to
 * ChkSqlServer, which reads the installed server and client products from the diagnostics
 * database, compares each version with SqlServer_2000, and adds either one single-column result or
 * a multi-column table for each kind, depending on whether one or several were found. Two flags
 * record whether any server or client was seen, and a final step adds a warning or info line for
 * whatever is absent. Result texts are pipe-separated strings that start with a message key
 * followed by values.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class RPI_SQLServerStatus : Reporter
    {
        public override string ShortName
        { get { return "EPConsole"; } }
        public override SdProdScanTbl.CategoryType Category
        { get { return SdProdScanTbl.CategoryType.e_CatIssues; } }        
        public override string Overview
        { get { return "EPConsole_RPI_DefaultPortsFree_Overview_LT"; } }
        public override string Problem
        { get { return ""; } }
         
        
        /// <summary>
        /// Builds a new, empty list on each read, so this reporter contributes no knowledge-base
        /// entries.
        /// </summary>
        public override List<RptKb> RptKbList
        {
            get
            {
                ObjectName myReporter = new ObjectName(this, this.ShortName);
                List<RptKb> kblist = new List<RptKb>();

                return kblist;
            }
        }

        /// <summary>
        /// Registers titles for the Okay and Warn outcomes in RptTitleList.
        /// </summary>
        public RPI_SQLServerStatus()
        {
            this.RptTitleList.AddRange(new RptTitle[] // Add each out-of-band situation
            {
                new RptTitle(SdRptTbl.StatusType.e_StatusOkay, "EPConsole_RPI_SQLServerStatus_TitleOk_LT"),
                new RptTitle(SdRptTbl.StatusType.e_StatusWarn, "EPConsole_RPI_SQLServerStatus_TitleWarning_LT")
            });
        }

        // Derived class must override this method to do the reporting
        public override SdCmdTbl.Status Run()
        {
            // Run always returns e_Complete; the findings are carried by the tests ChkSqlServer
            // adds.
            ChkSqlServer();
            return SdCmdTbl.Status.e_Complete;
        }
               
        private void ChkSqlServer()
        {                                
            // The server list is tested for null, but the client list's Count is read without a
            // null test, so it is expected to be non-null whenever the server list is.
            ICollection<SdProd> systemServerList = MsftSQL.GetInstalledSqlServers(this.Db);
            
            ICollection<SdProd> systemClientList = MsftSQL.GetInstalledSqlClients(this.Db);

            // isEmpty becomes true once one or more servers are found, and haveClients once one or
            // more clients are found; the final block reads both.
            bool isEmpty = false;
            bool haveClients = false;

            // The client checks also sit inside this block, so a null server list leaves both
            // flags false and the final block reports both as missing.
            if (systemServerList != null)
            {
                if (systemServerList.Count == 1)
                {
                    isEmpty = true;

                    foreach (SdProd currProd in systemServerList)
                    {
                        string serverVersion;
                        MsftSQL.Versions convertedVersion = MsftSQL.GetServerVersion(currProd.Version, out serverVersion);
                        bool foundSupportedSqlServer = false;

                        // A converted version at or above SqlServer_2000 counts as supported;
                        // anything lower gives a warning.
                        if (convertedVersion >= MsftSQL.Versions.SqlServer_2000)
                        {
                            foundSupportedSqlServer = true;
                        }

                        if (true == foundSupportedSqlServer)
                        {
                            this.AddTest(new RptTestSingleCol("SqlServerStatus", SdRptTbl.StatusType.e_StatusOkay, "| EPConsole_RPI_SQLServerStatus_Installed_LT|" + serverVersion + "|" + currProd.Version));
                        }
                        else
                        {
                            // The unsupported text puts the literal "Server" where the supported
                            // text puts the converted version name.
                            this.AddTest(new RptTestSingleCol("SqlServerStatus", SdRptTbl.StatusType.e_StatusWarn, "| EPConsole_RPI_SQLServerStatus_Unknown_LT|" + "Server" + "|" + currProd.Version));
                        }

                        break; // If multiple servers are installed, we will only deal with the first one we encounter
                    }
                }
                else if (systemServerList.Count > 1)
                {
                    isEmpty = true;

                    // Several servers produce one table with a row per server. The headers run
                    // COL1, COL4, COL2, COL3 so that the second column holds the instance name,
                    // matching the row values: version name, instance, raw version, support text.
                    RptTestMultipleCol testColumn = new RptTestMultipleCol("SqlServerStatus",        // Test Name
                        "| EPConsole_RPI_SQLServerStatus_MultipleTitle_LT" + "|" + "server",
                        new System.Collections.Generic.List<TestColHeader>()
                        {
                            new TestColHeader("EPConsole_RPI_SQLServerStatus_COL1", 0),
                            new TestColHeader("EPConsole_RPI_SQLServerStatus_COL4", 0),
                            new TestColHeader("EPConsole_RPI_SQLServerStatus_COL2", 0),
                            new TestColHeader("EPConsole_RPI_SQLServerStatus_COL3", 0)
                        });

                    foreach (SdProd currProd in systemServerList)
                    {
                        string serverVersion;
                        MsftSQL.Versions convertedVersion = MsftSQL.GetServerVersion(currProd.Version, out serverVersion);
                        // The product's var-class record is looked up by its UID and cast to
                        // MsftSQLVC to read the instance name; a record of another type would make
                        // the cast throw.
                        MsftSQLVC sqlServerDetails = (MsftSQLVC)SdVarClass.Lookup(this.Db, currProd.VarClassUID, App.Current.ExecutionDir);
                        bool foundSupportedSqlServer = false;

                        if (convertedVersion >= MsftSQL.Versions.SqlServer_2000)
                        {
                            foundSupportedSqlServer = true;
                        }

                        if (true == foundSupportedSqlServer)
                        {
                            testColumn.AddTestRow(new TestRow(SdRptTbl.StatusType.e_StatusOkay, serverVersion, sqlServerDetails.InstanceName, currProd.Version, "Supported"));
                        }
                        else
                        {
                            testColumn.AddTestRow(new TestRow(SdRptTbl.StatusType.e_StatusWarn, serverVersion, sqlServerDetails.InstanceName, currProd.Version, "Not Supported"));
                        }
                    }
                    this.AddTest(testColumn);
                }

                // Check to see if we have any SQL server client products installed
                                                     
                if (systemClientList.Count == 1)
                {
                    haveClients = true;

                    foreach (SdProd currProd in systemClientList)
                    {
                        string clientVersionString = string.Empty;
                        // GetClientVersion fills the version text through an out parameter.
                        MsftSQL.Versions convertedVersion = MsftSQL.GetClientVersion(currProd.Version, out clientVersionString);
                        bool foundSupportedSqlServer = false;

                        if (convertedVersion >= MsftSQL.Versions.SqlServer_2000)
                        {
                            foundSupportedSqlServer = true;
                        }

                        if (true == foundSupportedSqlServer)
                        {
                            this.AddTest(new RptTestSingleCol("SqlServerStatus", SdRptTbl.StatusType.e_StatusOkay, "| EPConsole_RPI_SQLServerStatus_Installed_LT|" + clientVersionString + "|" + currProd.Version));
                        }
                        else
                        {
                            this.AddTest(new RptTestSingleCol("SqlServerStatus", SdRptTbl.StatusType.e_StatusWarn, "| EPConsole_RPI_SQLServerStatus_Unknown_LT|" + "Server Native Client" + "|" + currProd.Version));
                        }

                        break; // If multiple sql clients are installed, we will only deal with the first one we encounter
                    }
                }
                else if (systemClientList.Count > 1)
                {
                    haveClients = true;

                    // The client table has three columns and no instance column; its rows hold
                    // version name, raw version and support text.
                    RptTestMultipleCol testColumn = new RptTestMultipleCol("SqlServerStatus",        // Test Name
                        "| EPConsole_RPI_SQLServerStatus_MultipleTitle_LT" + "|" + "Server Native Client",
                        new System.Collections.Generic.List<TestColHeader>()
                        {
                            new TestColHeader("EPConsole_RPI_SQLServerStatus_COL1", 0),
                            new TestColHeader("EPConsole_RPI_SQLServerStatus_COL2", 0),
                            new TestColHeader("EPConsole_RPI_SQLServerStatus_COL3", 0)
                        });
                    foreach (SdProd currProd in systemClientList)
                    {
                        string clientVersionString = string.Empty;
                        MsftSQL.Versions convertedVersion = MsftSQL.GetClientVersion(currProd.Version, out clientVersionString);
                        bool foundSupportedSqlServer = false;

                        if (convertedVersion >= MsftSQL.Versions.SqlServer_2000)
                        {
                            foundSupportedSqlServer = true;
                        }

                        if (true == foundSupportedSqlServer)
                        {
                            testColumn.AddTestRow(new TestRow(SdRptTbl.StatusType.e_StatusOkay, clientVersionString, currProd.Version, "Supported"));
                        }
                        else
                        {
                            testColumn.AddTestRow(new TestRow(SdRptTbl.StatusType.e_StatusWarn, clientVersionString, currProd.Version, "Not Supported"));
                        }
                    }
                    this.AddTest(testColumn);
                }
            }
            
            // If neither of them are present, then report the problem 
            if (!isEmpty && !haveClients)
            {
                this.AddTest(new RptTestSingleCol("SqlServerStatus", SdRptTbl.StatusType.e_StatusWarn, "Microsoft SQL Server and Client are not installed. You can ignore this requirement if you will be using the Embedded Database."));
            }
            else if( !isEmpty )
            {
                // Reached when clients exist but no server does. For example, one supported server
                // with no clients adds the Okay server line and then the CritToInfo line below for
                // "Server Native Client"; when both exist, no summary line is added.
                this.AddTest(new RptTestSingleCol("SqlServerStatus", SdRptTbl.StatusType.e_StatusCritToInfo, "| EPConsole_RPI_SQLServerStatus_NotInstalled_LT|" + "Server"));
            }
            else if( !haveClients )
            {
                this.AddTest(new RptTestSingleCol("SqlServerStatus", SdRptTbl.StatusType.e_StatusCritToInfo, "| EPConsole_RPI_SQLServerStatus_NotInstalled_LT|" + "Server Native Client"));
            }
        }
    }
}
