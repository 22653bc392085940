/*
 * Reports pending reboots and pending file updates for the endpoint client. Run first looks up two
 * update types in the collected pending-updates table. Depending on the local client's major
 * version, it then either lists reboot requests stored under a registry key or reads a single
 * install flag. Finally it picks the title key from the Status the base Reporter holds after those
 * tests are added. Each check adds either Error rows describing what is pending or a single Ok
 * test, and lookups that throw in the first two checks are reported as Ok.
 */
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;
using Win = Alvovio.Diag.Framework.Win;
using Sql = Alvovio.Diag.Framework.Sql;
using System;
using System.Data;

namespace Alvovio.Diag.Products
{
    public class RPI_ChkPendingUpdates : Reporter
    {
        /// <summary>
        /// Replaced by Run once the checks finish; Title returns the last value stored.
        /// </summary>
        private string _Title = "EPClient_RPI_ChkPendingUpdates_Title_LT";

        public override string ShortName
        {
            get { return "EPClient"; }
        }
        public override SdProdScanTbl.CategoryType Category
        {
            get { return SdProdScanTbl.CategoryType.Repair; }
        }
        public override string Overview
        {
            get { return "EPClient_RPI_ChkPendingUpdates_Overview_LT"; }
        }
        public override string Problem
        {
            get { return string.Empty; }
        }
        public override string Title
        {
            get { return _Title; }
        }

        /// <summary>
        /// Link to additional information.
        /// </summary>
        public override List<RptKb> RptKbList
        {
            get
            {
                return new List<RptKb> {
                    NewKb("EPClient_RPI_ChkPendingUpdatesKBTitle_LT", 0, "", "TECH92413") };
            }
        }

        public override SdCmdTbl.Status Run()
        {
            // The integer passed with each type only chooses which fixed text and which Ok key are
            // used; the type string itself is what the query matches on.
            CheckPendingUpdate("Update source file", 0);
            CheckPendingUpdate("Application requires reboot", 1);

            // Only the 12.1 major version reads the per-component reboot requests; every other
            // version falls back to the single InstallRequestsReboot flag.
            if (EPClient.Local.MajorVersion == EPClient.MajorVersion.SEP_EE_12_1)
                CheckRebootManager();
            else
                CheckSEPReboot();

            // Status is read after all tests have been added, and any value other than Ok selects
            // the error title key.
            if (this.Status == SdRptTbl.StatusType.Ok)
                _Title = "EPClient_RPI_ChkPendingUpdates_Title_LT";
            else
                _Title = "EPClient_RPI_ChkPendingUpdates_TitleErr_LT";

            return SdCmdTbl.Status.Ok;
        }

        private void CheckPendingUpdate(string UpdateType, int UpdateTypeI)
        {
            try
            {
                Sql<PendingUpdatesTbl> SQL = new Sql<PendingUpdatesTbl>(Db);
                SQL.AddField(PendingUpdatesTbl.Destination_LTH);
                SQL.Where.And(PendingUpdatesTbl.UpdateType_LTH, SqlWhere.Operator.Equal, UpdateType);
                System.Data.DataTable dt = SQL.ExecuteRows();

                // A null table or zero rows means nothing is pending for this type, and control
                // drops to the Ok block below.
                if (dt != null && dt.Rows.Count > 0)
                {
                    string TestText = null;
                    if (UpdateTypeI == 0)
                        TestText = string.Format("System needs to rebooted to update files", UpdateType);
                    else
                        TestText = string.Format("System needs to rebooted to update Windows update Agent installed application", UpdateType);


                    RptTestMultipleCol test = new RptTestMultipleCol(
                            "ChkPendingupdatesAgent",
                            TestText,
                            new List<TestColHeader>
                          {
                             new TestColHeader("Updates Pending for")
                          });

                    // Each row's first column, the Destination field selected above, becomes one
                    // Error row naming what the update is waiting for.
                    foreach (DataRow Row in dt.Rows)
                    {
                        test.AddTestRow(new TestRow
                            (SdRptTbl.StatusType.Error,
                            new string[] 
                            {
                                Row[0].ToString()
                            })
                       );

                    }
                    
                    AddTest(test);
                    // Returning here keeps the Ok test below from being added alongside the Error
                    // rows.
                    return;
                }
            }

            catch (Exception Ex)
            {
                // The exception is absorbed and control continues to the Ok block, so a failed
                // query is reported the same way as an empty one.
                string szErr = Ex.Message;
            }

            {
                string TestLT;
                if (UpdateTypeI == 0)
                    TestLT = "EPClient_RPI_ChkPendingUpdates_test1_LT";
                else
                    TestLT = "EPClient_RPI_ChkPendingUpdates_test2_LT";

                AddTest(new RptTestSingleCol("ChkPendingupdatesAgent",
                SdRptTbl.StatusType.Ok,
                TestLT));
            }

        }

        /// <summary>
        /// Maps the RequesterID DWORD of each reboot request to a display name. Values outside 0 to
        /// 7 make the indexer throw, which abandons the whole registry check and reports the Ok
        /// result instead.
        /// </summary>
        Dictionary<UInt32, string> RequesterIDS = new Dictionary<uint, string>
            {
                {0, "AVMan"},
                {1, "LUMan"},
                {2, "FW"},
                {3, "CMC"},
                {4, "Installer"},
                {5, "RepMgtMan"},
                {6, "ACDC"},
                {7, "An Unknow Agent"}
            };

        /// <summary>
        /// Maps the RebootReason DWORD to text. As with the requester map, a value outside 0 to 8
        /// throws and turns the whole check into the Ok result.
        /// </summary>
        Dictionary<UInt32, string> RebootReasons = new Dictionary<uint, string>
            {
                {0, "No reboot was required"},
                {1, "Threat remediation"},
                {2, "Product patch installation"},
                {3, "Content download installation"},
                {4, "Completed installation"},
                {5, "SPC reboot command"},
                {6, "Component malfunction"},
                {7, "Driver configuration change"},
                {8, "Unknown reason"}
            };

        private void CheckRebootManager()
        {
            try
            {
                // Query for :
                //  Reboot Requests from various SEP components
                Win.RegPath path = new Win.RegPath(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\RebootMgr\RebootRequesters");
                StRegKey key = StRegKey.LookupByPath(Db, path, SystemView.Alternate);
                // A missing key means no component has asked for a reboot and leads to the Ok
                // test; when the key is present, each subkey is one request.
                if (StRegKey.IsPresent(key))
                {
                    // Found some requests for reboot from the various SEP components
                    RptTestMultipleCol test = new RptTestMultipleCol(
                            "ChkPendingupdatesSEP",
                            "SEP components have requested reboot",
                            new List<TestColHeader>
                          {
                             new TestColHeader("SEPComponent_LT"),
                             new TestColHeader("RebootReason_LT"),
                             new TestColHeader("Pendingfrom_LT")
                          });

                    foreach (StRegKey ssk in key.GetSubkeys(SystemView.Alternate))
                    {
                        string[] Parts = ssk.Name.Split(':'); // splits the key ie. "2013:04:09:11:22:53:222"
                        // Subkey names must split into exactly seven colon-separated parts. The
                        // first six give year, month, day, hour, minute and second, and the
                        // seventh is not used. Names with any other part count are skipped without
                        // a row.
                        if (Parts.Length == 7)
                        {
                            // short.Parse throws on non-numeric parts and the DateTime constructor
                            // throws on out-of-range values. Either exception discards the rows
                            // built so far and ends in the Ok test.
                            DateTime PendingFrom = new DateTime(short.Parse(Parts[0]), short.Parse(Parts[1]), short.Parse(Parts[2]), short.Parse(Parts[3]), short.Parse(Parts[4]), short.Parse(Parts[5]), DateTimeKind.Local);
                            StRegValue RequesterID = ssk.GetValue("RequesterID");
                            string RequestedBy = RequesterIDS[RequesterID.DwordValue];
                            StRegValue RebootReason = ssk.GetValue("RebootReason");
                            string Reason = RebootReasons[RebootReason.DwordValue];
                            test.AddTestRow(new TestRow
                            (SdRptTbl.StatusType.Error,
                            new string[]
                            {
                                RequestedBy,
                                Reason,
                                PendingFrom.ToString()
                            })
                   );
                        }

                    }

                    // The test is added even when no subkey qualified, in which case it has
                    // headers but no rows.
                    AddTest(test);
                    return;
                }
            }

            catch (Exception)
            {
            }
            {
                // string.Format with no arguments returns the key unchanged.
                string TestLT = string.Format("EPClient_RPI_ChkPendingUpdates_test3_LT");
                AddTest(new RptTestSingleCol("ChkPendingupdatesAgent",
                SdRptTbl.StatusType.Ok,
                TestLT));
            }
        }


        private void CheckSEPReboot()
        {
            Win.RegPath path = new Win.RegPath(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC\install");
            // This method has no try/catch, so an exception from the lookup leaves Run before the
            // title is set.
            StRegValue rv = StRegValue.LookupByPath(Db, path, "InstallRequestsReboot", SystemView.Alternate);
            // Only a present value equal to 1 counts as a pending reboot; a missing value or any
            // other number reports Ok.
            if (StRegValue.IsPresent(rv) && rv.DwordValue == 1)
            {

                string TestLT = string.Format("EPClient_RPI_ChkPendingUpdates_test4_LT");
                AddTest(new RptTestSingleCol("ChkPendingupdatesAgent",
                     SdRptTbl.StatusType.Error,
                     TestLT));
            }
            else
            {
                string TestLT = string.Format("EPClient_RPI_ChkPendingUpdates_test5_LT");
                AddTest(new RptTestSingleCol("ChkPendingupdatesAgent",
                    SdRptTbl.StatusType.Ok,
                    TestLT));
            }
        }
    }
}
