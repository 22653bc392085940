/*
 * Checks whether the manager can reach its own web port. It reads the computer name and the NIC IP
 * addresses from Db, and it reads the port from the "ConfigFile" script item, using a key that
 * depends on the EPConsole version. It then writes one EPClientManager entry per address, plus one
 * for the computer name, and builds a SecarsTest derivation whose results become rows of a
 * three-column table. Every outcome is recorded only through AddTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Products;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Checks for possibilities of the Manager/Console communication problems.
    /// </summary>   
    public class RHC_ManagerSelfCommunications : Reporter
    {
     #region Manifest

        /// <summary>
        /// The product and category tags place this reporter in the EPConsole health-check group.
        /// </summary>
        public override string ShortName
        { get { return "EPConsole"; } }

        public override SdProdScanTbl.CategoryType Category
        { get { return SdProdScanTbl.CategoryType.RpdHealthCheck; } }

        public override string Overview
        { get { return "EPConsole_RHC_ManagerSelfCommunications_Overview_LT"; } }

        /// <summary>
        /// An empty Problem means only the Overview text describes this report.
        /// </summary>
        public override string Problem
        { get { return String.Empty; } }

        public override List<RptKb> RptKbList
        {
            get
            {
                // Identifies this reporter to the KB entry by its short name.
                ObjectName ScriptOrReporterId = new ObjectName(this, ShortName);

                List<RptKb> k = new List<RptKb>();
                k.Add(new RptKb("EPConsole_RHC_ManagerSelfCommunications_KBTitle_LT",
                                ScriptOrReporterId,
                                0,
                                "EPConsole_RHC_ManagerSelfCommunications_KBPurpose_LT",
                                "http://kb.example/support/index?page=content&id=TECH105894"));
                return k;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Create a reporter object.
        /// </summary>
        public RHC_ManagerSelfCommunications()
            : base()
        {
            // Report the test result.
            RptTitleList.AddRange(new RptTitle[] {
				new RptTitle(SdRptTbl.StatusType.Info,    "EPConsole_RHC_ManagerSelfCommunications_TitleOk_LT"),
				new RptTitle(SdRptTbl.StatusType.Warning, "EPConsole_RHC_ManagerSelfCommunications_TitleWarning_LT"),
				new RptTitle(SdRptTbl.StatusType.Error,   "EPConsole_RHC_ManagerSelfCommunications_TitleError_LT"),
				new RptTitle(SdRptTbl.StatusType.All,     "EPConsole_RHC_ManagerSelfCommunications_Title_LT"),
			});
        }
        #endregion

        /// <summary>
        /// Always returns Success, even when the port or config is missing; failures appear only as
        /// Unknown or Error tests.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            ManagerSecarsTest();
            return SdCmdTbl.Status.Success;
        }
        /// <summary>
        /// Test the communication of the manager with its own addresses.
        /// </summary>

        private void ManagerSecarsTest()
        {
            string ComputerName = "";
            // When the lookup finds nothing, dereferencing Value throws NullReferenceException, so
            // an Unknown test is added and ComputerName stays empty, which later skips the
            // computer-name entry.
            try { ComputerName = OsVar.Lookup(Db, new SqlWhere("Name_LTH='COMPUTERNAME'")).Value; }
            catch (NullReferenceException) { AddTest(new RptTestSingleCol("ComputerName", SdRptTbl.StatusType.Unknown, "EPConsole_RHC_ManagerSelfCommunications_ComputerName_NoData_LT")); }
            ICollection<NicIp> NicAddress = NicIp.LookupList(Db, new SqlWhere("Type_LTH='NicIP_LT'"));

            ScriptItem ConfigFileObj = new ScriptItem();
            bool Config = ScriptItemList.TryGetValue("ConfigFile", out ConfigFileObj);
            string WebPort = String.Empty;
            try {
                if (Config)
                {
                    // If the item is not an ScTextFile, the cast yields null and the FileId access
                    // throws; the empty catch then leaves WebPort empty, leading to the "Unable to
                    // determine Manager port" test.
                    long ConfigFileID = (ConfigFileObj as ScTextFile).FileId;

                    string EPVersion = SdProd.GetVersion(Db, "EPConsole");

                    // The port key depends on the version prefix: "12.0.x" reads
                    // scm.iis.http.port, while "12.1.x" or any other version reads
                    // scm.webserver.http.port.
                    if (EPVersion.StartsWith("11.0") || EPVersion.StartsWith("12.0"))
                    {
                        WebPort = ConfigFileInfo.LookupProperty(Db, ConfigFileID, "scm.iis.http.port");
                    }
                    else
                    {
                        WebPort = ConfigFileInfo.LookupProperty(Db, ConfigFileID, "scm.webserver.http.port");
                    }
                }
                else
                {
                    AddTest(new RptTestSingleCol("SecarsTest", SdRptTbl.StatusType.Unknown, "EPConsole_RHC_ManagerSelfCommunications_SecarsTest_NoData_LT"));
                    return;
                }
            }
            catch (Exception) { }
            if (!String.IsNullOrEmpty(WebPort))
            {
                foreach (NicIp ItAddress in NicAddress)
                {
                    EPClientManager ManagerClientInfo = new EPClientManager(ItAddress.Address, Convert.ToInt32(WebPort), EPClientManagerTbl.TestTypeType.Manager);
                    ManagerClientInfo.Write(Db);
                }
                if (!String.IsNullOrEmpty(ComputerName))
                {
                    EPClientManager DiagComputerClientInfo = new EPClientManager(ComputerName, Convert.ToInt32(WebPort), EPClientManagerTbl.TestTypeType.Manager);
                    DiagComputerClientInfo.Write(Db);
                }
                SecarsTest Derivation = new SecarsTest(Db, EPClientManagerTbl.Derivation.Manager);
                string resultName = "SecarsTest";
                string resultTitle = "Manager Self Communications";
                RptTestMultipleCol SecarsTestInfo = new RptTestMultipleCol(resultName, resultTitle,
                                                                    new List<TestColHeader>() {
						                                                    new TestColHeader("Address"), 
						                                                    new TestColHeader("Port"),
                                                                            new TestColHeader("Response"),});
                // Each result is reported as Address, Port and Response. Success maps to Info, and
                // every other result maps to Error.
                foreach (EPClientSecarsTest itrow in Derivation.Tests)
                {
                    SdRptTbl.StatusType row_status;
                    row_status = SdRptTbl.StatusType.Error;
                    if (itrow.Result == EPClientSecarsTestTbl.ResultType.Success)
                    {
                        row_status = SdRptTbl.StatusType.Info;
                    }
                    SecarsTestInfo.AddTestRow(new TestRow(row_status, new object[] { itrow.Address, itrow.Port, itrow.Response }));
                }
                AddTest(SecarsTestInfo);
            }
            else
            {
                AddTest(new RptTestSingleCol("SecarsTest", SdRptTbl.StatusType.Unknown, "Unable to determine Manager port"));
            }
        }
    }
}
