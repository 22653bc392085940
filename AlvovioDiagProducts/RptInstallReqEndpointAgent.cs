/*
 * Checks a host against endpoint agent minimum requirements: physical memory, free space on hard
 * drives, and OS type. It follows the same pattern as the server requirements report but has no
 * processor check. Run calls the three checks in order, each adding tests through AddTest, then
 * maps the inherited Status to a pass, warning or error title key. Any other Status keeps the
 * initial key. The memory threshold is in megabytes, the disk threshold is 80 GiB, and more OS
 * types are accepted. Run returns Success when it completes.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
    public class RptInstallReqEndpointAgent : Reporter
    {
        /// <summary>
        /// Initial title key, which is the same as the pass key set in Run.
        /// </summary>
        string _Title = "EDPAMinReq_LT";
        public override SdProdScanTbl.CategoryType Category
        {
            get { return SdProdScanTbl.CategoryType.Product; }
        }
        public override string ShortName
        {
            get { return "EDPA"; }
        }
        public override string Overview
        {
            get { return String.Empty; }
        }

        public override string Problem
        {
            get { return String.Empty; }
        }

        public override string Title
        {
            get { return _Title; }
        }

        public override List<RptKb> RptKbList
        {
            get
            {
                List<RptKb> RptKbList = new List<RptKb>();
                ObjectName ObjectName = new ObjectName(this, "DLP");
                RptKbList.Add(new RptKb("KBMinReq_LT", ObjectName, 0, "Alvovio DLP V11 System Requirements and Compatibility Guide", "http://www.alvovio.com/business/support/index?page=content&id=TECH186321"));
                return RptKbList;
            }
        }

        public override SdCmdTbl.Status Run()
        {
            CheckRAM();
            CheckDiskSpace();
            CheckCompatibleOS();
            if (Status == SdRptTbl.StatusType.Pass)
            {
                _Title = "EDPAMinReq_LT";
            }
            else if (Status == SdRptTbl.StatusType.Warn)
            {
                _Title = "EDPAMinReqWrn_LT";
            }
            else if (Status == SdRptTbl.StatusType.Fail)
            {
                _Title = "EDPAMinReqErr_LT";
            }
            return SdCmdTbl.Status.Success;
        }

        private void CheckRAM()
        {
            // Alvovio recommends 30MB physical memory
            Os.Memory InstallHostMemory = DbVarClass<Memory>.Lookup(Db, Framework.App.Current.ExecutionDir);
            SdRptTbl.StatusType RAMStatus = SdRptTbl.StatusType.NoData;
            string Message = "";
            // 25 MiB is 26,214,400 bytes and 30 MiB is 31,457,280. Example: a host with 28 MiB
            // falls in the middle band and warns.
            if (InstallHostMemory.TotalPhys < 25UL * 1024 * 1024)
            {
                Message = InstallHostMemory.TotalPhysStr + " physical memory is less than the required 25MB";
                RAMStatus = SdRptTbl.StatusType.Fail;
            }
            else if (InstallHostMemory.TotalPhys < 30UL * 1024 * 1024)
            {
                Message = InstallHostMemory.TotalPhysStr + " physical memory is greater than the required 25MB,  but less than recommended 30MB";
                RAMStatus = SdRptTbl.StatusType.Warn;
            }
            else
            {
                Message = InstallHostMemory.TotalPhysStr + " physical memory is greater than the required 25MB or recommended 30MB";
                RAMStatus = SdRptTbl.StatusType.Pass;
            }
            // Exactly one RAMStatus test is added for whichever band applies.
            AddTest(new RptTestSingleCol("RAMStatus", RAMStatus, Message));
        }

        private void CheckDiskSpace()
        {
            // recommended free disk space is 80GB
            string TestName = "Disc Space";
            string TestText = "Disk Space information";
            List<TestColHeader> Columns = new List<TestColHeader>();
            Columns.Add(new TestColHeader("Drive"));
            Columns.Add(new TestColHeader("Free Space"));
            // Create report test object
            RptTestMultipleCol Test = new RptTestMultipleCol(TestName, TestText, Columns);
            // The test starts as Fail rather than NoData. If rows exist but none is a type 3
            // drive, the test is added as Fail with the shortfall title.
            Test.Status = SdRptTbl.StatusType.Fail;
            Test.Title = "Available free space is less than required 80GB";
            try
            {
                Sql<FsDriveTbl> Query = new Sql<FsDriveTbl>(Db);
                Query.AddFields(FsDriveTbl.Name_LTH, FsDriveTbl.TypeI, FsDriveTbl.AvailableFreeSpace_LTH, FsDriveTbl.AvailableFreeSpaceI_LTH);
                System.Data.DataTable QueryTable = Query.ExecuteRows();
                // A null or empty result returns before AddTest, so no disk-space test is reported
                // in that case.
                if (QueryTable == null || QueryTable.Rows.Count <= 0)
                {
                    Test.Status = SdRptTbl.StatusType.NoData;
                    Test.Title = "No data found for free space";
                    return;
                }
                foreach (System.Data.DataRow row in QueryTable.Rows)
                {
                    // A type value that does not convert becomes 0 and the row is skipped. Only
                    // type 3 is treated as a hard drive.
                    int Type = Framework.SdConvert.ChangeType<int>(row.ItemArray[1], 0);
                    // Type - 3: hard drive
                    if (Type == 3)
                    {
                        // Hard drive
                        string DrvName = row.ItemArray[0].ToString();
                        // Column 3 is parsed as bytes and column 2 is shown as text. A parse
                        // failure throws into the catch below.
                        ulong FreeSpace = ulong.Parse(row.ItemArray[3].ToString());
                        string FreeSpaceStr = row.ItemArray[2].ToString();
                        SdRptTbl.StatusType Result;
                        // 80 GiB is 85,899,345,920 bytes. Because the comparison is <=, a drive
                        // with exactly that much free space fails.
                        if (FreeSpace <= 80UL * 1024 * 1024 * 1024)
                        {
                            Result = SdRptTbl.StatusType.Fail;
                        }
                        else
                        {
                            Result = SdRptTbl.StatusType.Pass;
                            // A failing drive never resets the overall status, so drive order does
                            // not matter: one drive above 80 GiB makes the whole test Pass.
                            Test.Status = SdRptTbl.StatusType.Pass;
                            Test.Title = "Available free space is greater than required 80GB";
                        }
                        // Each hard drive still gets its own row with its individual result.
                        Test.AddTestRow(new TestRow(Result, DrvName, FreeSpaceStr));
                    }
                }
                AddTest(Test);
            }
            catch (Exception)
            {
                // On an exception the test is still added, marked NoData with an error title. Rows
                // added before the exception stay in it.
                Test.Status = SdRptTbl.StatusType.NoData;
                Test.Title = "Error in finding disc space";
                AddTest(Test);
            }

        }

        private void CheckCompatibleOS()
        {
            SdSystem System = DbVarClass<SdSystem>.Lookup(Db, Framework.App.Current.ExecutionDir);
            bool Supported = false;
            // Six OS types pass: Win2k3, WinXp, Win2k8R2, Win2k8, Vista and Win7. Any other OsType
            // results in Fail.
            switch (System.OsType)
            {
                case Framework.SdOs.OsType.Win2k3:
                    string Sp = System.ServicePack;
                    Supported = true;
                    break;
                case Framework.SdOs.OsType.WinXp:
                    string XpSp = System.ServicePack;
                    Supported = true;
                    break;
                case Framework.SdOs.OsType.Win2k8R2:
                    Supported = true;
                    break;
                case Framework.SdOs.OsType.Win2k8:
                    Supported = true;
                    break;
                case Framework.SdOs.OsType.Vista:
                    Supported = true;
                    break;
                case Framework.SdOs.OsType.Win7:
                    Supported = true;
                    break;
            }
            SdRptTbl.StatusType Result = SdRptTbl.StatusType.NoData;
            if (Supported)
            {
                Result = SdRptTbl.StatusType.Pass;
            }
            else
            {
                Result = SdRptTbl.StatusType.Fail;
            }
            // The message names the OS in every case, so a failing result shows which OS was
            // rejected.
            string Message = "OS is " + System.Name;
            AddTest(new RptTestSingleCol("OSSupported", Result, Message));

        }

    }
}
