/********** Test Scope **********
This Report will test if specific ports are configured and available for connection.  This report 
will also check service names according to the IANA(Internet Assigned Numbers Authority,
http://www.iana.org/assignments/port-numbers. Many products have agents/servers/services, that require 
ports to be configured in order to communicate via the network.This report will help detect any misconfigurations.

An item in this reports called Items. Each Item has a port for checking, this port can be check on 
its local ipaddress, if a network port value is configured, then this port will be check against the
local ipaddress and network ipaddress. 
In addition, the port can also be checked against a service name, and to a list of file path. The reason being
many of these ports are configured to a product installed on the machine and the port will be owned by a process.
If this is the case, the report will be able to check the files path with the running process.
**********************************/
using System;
using System.Collections.Generic;
using System.Data;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// One port to check. Port is the default number; NWService, File and Location are optional,
    /// and an empty one skips that part of the check.
    /// </summary>
    public class RBP_NetworkPortItem : ScriptItem
    {
        public enum ProtocolType { TCP, UDP }
        public int Port { get; set; }
        public ProtocolType Protocol { get; set; }
        public string NWService { get; set; }
        public string File { get; set; }
        public string Location { get; set; }
        public Expand.By ExpandBy { get; set; }
    }

    public class RBP_NetworkPorts : GenericReporter
    {       
        #region RBP_NetworkPorts
        /// <summary>
        /// Starts at Pass in Run and only moves away from Pass once; later results cannot overwrite
        /// the first non-Pass status.
        /// </summary>
        internal SdRptTbl.StatusType Rpt_Status;

        ~RBP_NetworkPorts()
        {
            if (ReportItems != null && ReportItems.Count > 0)
            {
                ReportItems.Clear();
            }
        }

        public RBP_NetworkPorts()
        {
            ReportItems = new List<RBP_NetworkPortItem>();
        }
        private string RptGuid = "RBP_NetworkPorts";
        private string RptOK = "MsftOs_RBP_NetworkPorts_OK_LT";
        private string RptError = "MsftOs_RBP_NetworkPorts_Error_LT";
		private string RptInternalError = "MsftOs_RBP_NetworkPorts_InternalError_LT";
        private string _Title = "MsftOs_RBP_NetworkPorts_Title_LT";
        #endregion

        #region Properties
       
        public List<RBP_NetworkPortItem> ReportItems { get; set; }

        public override SdProdScanTbl.CategoryType Category
        {
            get
            {
                return SdProdScanTbl.CategoryType.Connectivity;
            }
        }

        public override string Problem
        {
            get
            {
                return string.Empty;
            }
        }

        public override string Overview
        {
            get
            {
                return "MsftOs_RBP_NetworkPorts_OV_LT";
            }
        }

        public override string Title
        {
            get
            {
                return _Title;
            }
        }

        protected override string ReportName
        {
            get
            {
                return "RBP_NetworkPorts";
            }
        }

        public override List<RptKb> RptKbList
        {
            get
            {
                ObjectName owner = new ObjectName(this, this.ShortName);
                return new List<RptKb> { new RptKb("MsftOs_RBP_NetworkPorts_KBTitle_LT", owner, 0, "MsftOs_RBP_NetworkPorts_KBPurpose_LT", "TECH129310") };
            }
        }
        #endregion

        #region BaseReporter Members

        /// <summary>
        /// Does the Report
        /// </summary>
        override public SdCmdTbl.Status Run()
        {
            Rpt_Status = SdRptTbl.StatusType.Pass;//Report Status

            RptTest NetworkPortErrorTest_RPT = null;
            try
            {
                // Items are checked in list order, each adding its own tables. The first exception
                // stops the remaining items.
                foreach (RBP_NetworkPortItem item in ReportItems)
                {
                    ReportChecks(item);
                }
            }
            catch (Exception ex) //any exception thrown
            {
                this.Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Exception, ex.StackTrace));
                Rpt_Status = SdRptTbl.StatusType.Error;
                NetworkPortErrorTest_RPT = new RptTestSingleCol(RptGuid, Rpt_Status, RptInternalError);
            }
            if (NetworkPortErrorTest_RPT != null)
            {
                this.AddTest(NetworkPortErrorTest_RPT);
            }
            //Determines if the report passed or failed and sets that as the report status
            if (Rpt_Status == SdRptTbl.StatusType.Error)
            {
                // Only Error gives Failure; Warning and Fail-like results from the checks still
                // return Success.
                return SdCmdTbl.Status.Failure;
            }
            else
            {
                return SdCmdTbl.Status.Success;
            }
        }

        /// <summary>
        /// Gets information for the port that is being checked, including ip address, process name, and path name
        /// Produces a matrix showing the current ports in use according to item port, and if the item value was
        /// changed then produces a matrix according to the new port value configured.
        /// Function produces the name of the network service according the IANA, and the new network service is port set.
        /// And finally, it produces the name of the process with the port open, and the path of the process will give the path
        /// of the file.
        /// </summary>
        internal void ReportChecks(RBP_NetworkPortItem inPortItem)
        {
            string strPath = "";
            // Location is expanded only when it is set. If expansion returns empty, the raw
            // Location is used, which may itself be empty.
            if (!string.IsNullOrEmpty(inPortItem.Location))
            {
                strPath = Expand.Value(this.Db, inPortItem.ExpandBy, inPortItem.Location);
            }
            if (String.IsNullOrEmpty(strPath))
            {
                strPath = inPortItem.Location;
            }
            // CheckServiceTable returns -1 when the service is unknown or still on the default
            // port, and otherwise the remapped port. For example, default 80 with the service on
            // 8080 gives 8080.
            int nwPortValue = CheckServiceTable(inPortItem.NWService, inPortItem.Protocol.ToString(), inPortItem.Port);

            AddReportHeader(inPortItem, strPath); //Ports Configured
            TestRow intSvcResultRow = null;

            // Any value of 0 or more means the service table reports a different port from the
            // item's default.
            if (nwPortValue >= 0)
            {
                //Display results of finding out what the port number should be
                intSvcResultRow = new TestRow(SdRptTbl.StatusType.Success, new string[] { 
                                                "MsftOs_RBP_NetworkPorts_NWServiceNameRemap_LT",
                                    	        String.Format("Network service port for {0} has been changed to {1} from the default {2}.", 
                                                              inPortItem.NWService, 
                                                              nwPortValue, 
                                                              inPortItem.Port) });
            }
            else
            {
                intSvcResultRow = new TestRow(SdRptTbl.StatusType.Success, new string[] {
                                                "MsftOs_RBP_NetworkPorts_NWServiceNameRemap_LT",
                                                "Network service name not defined.  Test skipped."});
            }
            //Check if the port is open, with the correct protocol
            //Check each process connected to the above port, with correct protocol
            TestPorts(inPortItem, nwPortValue, intSvcResultRow, strPath);
        }

        /// <summary>
        /// Checks to see if the port number is open on the process with the matching protocol, then displays a matrix of the results, 
        /// if a result is returned a test is run to test the process and path.
        /// </summary>
        internal void TestPorts(RBP_NetworkPortItem inPortInfo, int NewPortNum, TestRow ServiceTableResult, string UseThisLocation)
        {
            try
            {
                // The lookup uses the remapped port when there is one, otherwise the item's
                // default port.
                int portnum = NewPortNum < 0 ? inPortInfo.Port : NewPortNum;
                Sql sqlq = GenerateSQLObject(inPortInfo, portnum);
                // Throw.Yes makes query failures raise here; the catch below then reports an
                // internal error for this item and sets Rpt_Status to Error.
                DataTable dt = sqlq.ExecuteRows(DbException.Throw.Yes);

                RptTestMultipleCol NetworkPortReady = new RptTestMultipleCol(RptGuid, "MsftOs_RBP_NetworkPorts_PortReady_LT",
                    new List<TestColHeader>{new TestColHeader("MsftOs_RBP_NetworkPorts_Test_LT", 0), 
                                            new TestColHeader("MsftOs_RBP_NetworkPorts_Result_LT", 0)});
                NetworkPortReady.AddTestRow(ServiceTableResult);

                if (dt.Rows.Count > 0)
                {
                    string strData = "";
                    TestRow intResultRow = null;

                    //this is all the information in the query result
                    //Now lets loop through it getting the ip address of all the ports open
                    foreach (DataRow intRow in dt.Rows)
                    {
                        // Columns follow the order of the AddFields list in GenerateSQLObject: 2
                        // is the local address, 4 the file name and 5 the directory path.
                        // Reordering the fields breaks these indexes.
                        strData += String.Format("- {0}\n", intRow[2].ToString());
                        //After we build the matrix print the name of the process with the above open port.
                        if (!String.IsNullOrEmpty(intRow[4].ToString()))
                        {
                            // The file name is empty when the outer joins found no process or file
                            // for the row.
                            intResultRow = MatchFilePath(inPortInfo, intRow[4].ToString(), intRow[5].ToString(), UseThisLocation);
                        }
                        else
                        {
                            // This Error row does not change Rpt_Status; only the row shows it.
                            intResultRow = new TestRow(SdRptTbl.StatusType.Error, new string[] { 
                                                   String.Format("Does the correct proces have port {0}, with protocol {1} open?", portnum, inPortInfo.Protocol.ToString()),
                                                   "Information for testing the process and path was not provided. Test skipped."});
                        }
                    }

                    NetworkPortReady.AddTestRow(new TestRow(SdRptTbl.StatusType.Pass, new string[] {
                                                String.Format("Is port {0} with protocol {1} ready for connection?", portnum, inPortInfo.Protocol.ToString()), 
                                                String.Format("Port {0} with protocol {1} is open on the following IP addresses:\n{2}", portnum, inPortInfo.Protocol.ToString(), strData)}));
                    // Only the row for the last matching result is added, so earlier process
                    // checks in the loop are replaced by later ones.
                    NetworkPortReady.AddTestRow(intResultRow);
                }
                else
                {
                    // The Error status is set only when nothing worse is already recorded. The row
                    // then shows the current report status, which may come from an earlier item.
                    if (Rpt_Status == SdRptTbl.StatusType.Pass)
                    {
                        Rpt_Status = SdRptTbl.StatusType.Error;
                    }
                    NetworkPortReady.AddTestRow(new TestRow(this.Rpt_Status, new string[] { 
                                                String.Format("Is port {0} with protocol {1} ready for connection?", portnum, inPortInfo.Protocol.ToString()), 
                                                "Port is not open or listening."}));
                }
                AddTest(NetworkPortReady);
            }
            catch (Exception ex)
            {
                this.Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Exception, ex.StackTrace));
                Rpt_Status = SdRptTbl.StatusType.Error;
                AddTest(new RptTestSingleCol(RptGuid, Rpt_Status, RptInternalError));
            }
        }

        /// <summary>
        /// Checks for hardcoded file path name if not exist then will check the value of __DefaultPath__ ResolvedPath
        /// This function is used to verify if the process with the specific port number is running as the process that we would
        /// expect it should be.
        /// </summary>
        internal TestRow MatchFilePath(RBP_NetworkPortItem InPortInfo, string sFileName, string sPath, string ResolvedPath)
        {
            // Result is built from flags: 1 means the file name differs and 10 means the path
            // differs, so 11 means both differ. 99 means there is nothing to compare. Both
            // comparisons ignore case.
            int result = 0;
            if (!String.IsNullOrEmpty(InPortInfo.File) 
                && sFileName.ToLower() != InPortInfo.File.ToLower())
            {
                result = result + 1;
            }
            // The path is compared only when an expected file is given. With a File set and an
            // empty ResolvedPath, any non-empty path counts as a mismatch.
            if (!String.IsNullOrEmpty(InPortInfo.File) 
                && sPath.ToLower() != (ResolvedPath ?? "").ToLower())
            {
                result = result + 10;
            }
            // With no expected file, the first two checks are skipped, so the result is 0 when a
            // path is given and 99 when it is not.
            if (String.IsNullOrEmpty(InPortInfo.File) 
                && String.IsNullOrEmpty(ResolvedPath))
            {
                result = 99;
            }

            string strResult = "";
            string strQuery = String.Format("Does the correct proces have port {0}, with protocol {1} open?", InPortInfo.Port.ToString(), InPortInfo.Protocol.ToString());
            SdRptTbl.StatusType returnStatus = SdRptTbl.StatusType.Pass;
            switch (result)
            {
                    case 0:
                        strResult = String.Format("Process {0}, running from {1}, has port {2}, open with protocol {3}", InPortInfo.File, ResolvedPath, InPortInfo.Port.ToString(), InPortInfo.Protocol.ToString());
                        returnStatus = SdRptTbl.StatusType.Pass;
                        break;
                    case 1:
                        strResult = String.Format("Process {0} is not the expected process: {1}", sFileName, InPortInfo.File);
                        returnStatus = SdRptTbl.StatusType.Warning;
                        break;
                    case 10:
                        strResult = String.Format("Process {0}, is running from {1}. Not the expected location: {2}.", InPortInfo.File, sPath, ResolvedPath);
                        returnStatus = SdRptTbl.StatusType.Warning;
                        break;
                    case 11:
                        strResult = String.Format("Neither the running process ({0}) nor its path ({1}), match the expected process ({2}) and path ({3}).", sFileName, sPath, InPortInfo.File, ResolvedPath);
                        returnStatus = SdRptTbl.StatusType.Warning;
                        break;
                    case 99:
                        strResult = "Information for testing the process and path was not provided. Test skipped.";
                        returnStatus = SdRptTbl.StatusType.Pass;
                        break;
            }
                        // A Warning from any process check becomes the report status, unless an
                        // earlier check already set another non-Pass status.
                        if (Rpt_Status == SdRptTbl.StatusType.Pass)
                        {
                            Rpt_Status = returnStatus;
                        }
                        return new TestRow(returnStatus, new string[] { strQuery, strResult }); ;
        }

        internal Sql GenerateSQLObject(RBP_NetworkPortItem inPortInfo, int newPortNum)
        {
            Sql intSql = new Sql(Db, NetworkRowTbl.ToString());
            SqlWhere intSqlWhere = new SqlWhere();
            // This branch mirrors TestPorts: a negative newPortNum means use the item's default
            // port.
            if (newPortNum < 0)
            {
                intSqlWhere.And(NetworkRowTbl.LocalPort_LTH, SqlWhere.Operator.Equal, inPortInfo.Port);
            }
            else
            {
                intSqlWhere.And(NetworkRowTbl.LocalPort_LTH, SqlWhere.Operator.Equal, newPortNum);
            }
            intSqlWhere.And(NetworkRowTbl.Protocol_LTH, SqlWhere.Operator.Equal, inPortInfo.Protocol.ToString());
            if (inPortInfo.Protocol == RBP_NetworkPortItem.ProtocolType.TCP)
            {
                // TCP rows are limited to state value 2. UDP has no state filter.
                intSqlWhere.And(NetworkRowTbl.StateI, SqlWhere.Operator.Equal, 2);
            }
            intSql.AddFields(new Field[] { 
                            NetworkRowTbl.Protocol_LTH, 
                            NetworkRowTbl.State_LTHD, 
                            NetworkRowTbl.LocalAddress_LTH, 
                            NetworkRowTbl.LocalPort_LTH, 
                            FsFiles.Filename_LTH, 
                            FsDirectories.Path_LTH});
            // Outer joins keep network rows that have no matching process, file or directory;
            // those rows come back with empty file and path columns.
            intSql.Join(Sql.JoinType.Outer, ProcessTbl.ProcessID_LTH, NetworkRowTbl.ProcessId_LTH);
            intSql.Join(Sql.JoinType.Outer, FsFiles.UID, ProcessTbl.FileIdFK);
            intSql.Join(Sql.JoinType.Outer, FsDirectories.UID, FsFiles.ParentDirectory_LTH);

            intSql.Where = intSqlWhere;
            return intSql;
        }

        /// <summary>
        /// Produces a table with the local port number being tested and the service name, protcol, the process and the
        /// default path the it should be running from.
        /// </summary>
        internal void AddReportHeader(RBP_NetworkPortItem inPortInfo, string UseThisPath)
        {
            RptTestMultipleCol ReportHeader = new RptTestMultipleCol(RptGuid, "MsftOs_RBP_NetworkPorts_DefaultPortInfo_LT", new List<TestColHeader>{ new TestColHeader("MsftOs_RBP_NetworkPorts_Port_LTH", 0), 
                                                                                                                        new TestColHeader("MsftOs_RBP_NetworkPorts_Protocol_LT", 0),
                                                                                                                        new TestColHeader("MsftOs_RBP_NetworkPorts_NWServiceName_LT", 0),
                                                                                                                        new TestColHeader("MsftOs_RBP_NetworkPorts_ExpectedProcess_LT", 0),
                                                                                                                        new TestColHeader("MsftOs_RBP_NetworkPorts_DefaultProcessPath_LT", 0)});
            ReportHeader.AddTestRow(new TestRow(SdRptTbl.StatusType.Success, new string[] { inPortInfo.Port.ToString(), 
                                                                                                inPortInfo.Protocol.ToString(), 
                                                                                                inPortInfo.NWService, 
                                                                                                inPortInfo.File, 
                                                                                                UseThisPath}));
            AddTest(ReportHeader);
        }

        /// <summary>
        /// Finds the service name, according to the IANA, and checks if the port has been remaped to something different then default.
        /// </summary>
        internal int CheckServiceTable(string nwServIn, string protoIn, int PortIn)
        {
            int retPort = -1;
            try
            {
                SqlWhere ntwrkWhere = new SqlWhere();

                // Like with no wildcards is used on both the name and the protocol.
                ntwrkWhere.And(NetworkServicesTbl.NWServiceName_LTH, SqlWhere.Operator.Like, nwServIn);
                ntwrkWhere.And(NetworkServicesTbl.NWServiceProtocol_LTH, SqlWhere.Operator.Like, protoIn);
                NetworkServicesInfo networkServiceInfo = TableRow<NetworkServicesInfo, NetworkServicesTbl>.Lookup(Db, ntwrkWhere);

                // If the lookup finds no row or fails, the exception is swallowed and -1 is
                // returned, the same as "not remapped".
                if (PortIn != networkServiceInfo.PortNumber)
                {
                    retPort = networkServiceInfo.PortNumber;
                }
            }
            catch (Exception)
            {
            }
            return retPort;
        }
        #endregion
    }
}
