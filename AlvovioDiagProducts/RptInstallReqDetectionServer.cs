/*
 * Checks a host against server minimum requirements: hardware thread count and CPU clock, physical
 * memory, free space on hard drives, and OS type. Run calls the four checks in a fixed order, and
 * each check adds its own tests through AddTest. Run then maps the inherited Status to a pass,
 * warning or error title key, and any other value keeps the initial key. Host facts come from Db
 * lookups: CpuInfo, CpuModelInfo, the FsDriveTbl query, and Memory and SdSystem keyed by the
 * application's execution directory. Run returns Success when it completes, so shortfalls appear
 * only in the tests and the title.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
    public class RptInstallReqDetectionServer : Reporter
    {       
        /// <summary>
        /// Initial title key. Run overwrites it only when Status ends as Pass, Warn or Fail.
        /// </summary>
        string _Title = "EnforceMinReq_LT";
        public override SdProdScanTbl.CategoryType Category
        {
            get { return SdProdScanTbl.CategoryType.Product; }
        }
        public override string ShortName
        {
            get { return "Detection"; }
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
            CheckProcessorSpeed();
            CheckRAM();
            CheckDiskSpace();
            CheckCompatibleOS();
            if (Status == SdRptTbl.StatusType.Pass)
            {
                _Title = "DetectionMinReq_LT";
            }
            else if(Status == SdRptTbl.StatusType.Warn)
            {
                _Title = "DetectionMinReqWRN_LT";
            }
            else if (Status == SdRptTbl.StatusType.Fail)
            {
                _Title = "DetectionMinReqErr_LT";
            }
            return SdCmdTbl.Status.Success;
        }

        private void CheckProcessorSpeed()
        {
            int ThreadCount = CpuInfo.CountThreads(Db);
            SdRptTbl.StatusType ProcessorStatus = SdRptTbl.StatusType.NoData;
            // A thread count of zero or less returns before any test is added, so neither the
            // count test nor the speed test appears.
            if (ThreadCount <= 0)
                return;

            // The threshold is two threads: a single thread warns, and two or more pass.
            if (ThreadCount < 2)
            {
                ProcessorStatus = SdRptTbl.StatusType.Warn;
                AddTest(new RptTestSingleCol("ProcessorCount", ProcessorStatus, "Number of processors is less than the required count(2)"));
            }
            else
            {
                ProcessorStatus = SdRptTbl.StatusType.Pass;
                AddTest(new RptTestSingleCol("ProcessorCount", ProcessorStatus, "Processor count meets system requirements for Detection Server"));
            }

            // Count totals the processors listed below 3000 MHz. Example: entries of 2400 MHz × 4
            // and 3200 MHz × 4 give Count 4, which triggers the speed warning.
            List<CpuModelInfo> CpuList = CpuModelInfo.LookupAll(Db);
            int Count = 0;
            foreach(CpuModelInfo info in CpuList)
            {
                if (info.MHz < 3000)
                    Count += info.Count;
            }
            // Any single slower processor is enough to warn, and the method returns early.
            if (Count > 0)
            {
                ProcessorStatus = SdRptTbl.StatusType.Warn;
                AddTest(new RptTestSingleCol("ProcessorSpeed", ProcessorStatus, "At least one processor has speed less than 3 GHz"));
                return;
            }
            Status = SdRptTbl.StatusType.Pass ;
            AddTest(new RptTestSingleCol("ProcessorSpeed", ProcessorStatus, "Processor speed meets system requirements for Detection server"));
        }

        private void CheckRAM()
        {
            // Alvovio recommends 8 GB physical memory
            Os.Memory InstallHostMemory = DbVarClass<Memory>.Lookup(Db, Framework.App.Current.ExecutionDir);
            SdRptTbl.StatusType RAMStatus = SdRptTbl.StatusType.NoData;
            string Message = "";
            // The ulong literals keep the byte arithmetic from overflowing int. 6 GiB is
            // 6,442,450,944 bytes and 8 GiB is 8,589,934,592. Below 6 GiB fails, from 6 GiB up to
            // just under 8 GiB warns, and 8 GiB or more passes.
            if (InstallHostMemory.TotalPhys < 6UL * 1024 * 1024 * 1024)
            {
                Message = InstallHostMemory.TotalPhysStr + " physical memory is less than the required 6GB";
                RAMStatus = SdRptTbl.StatusType.Fail;
            }
            else if(InstallHostMemory.TotalPhys < 8UL * 1024 * 1024 * 1024)
            {
                Message = InstallHostMemory.TotalPhysStr + " physical memory is greater than the required 6GB,  but less than recommended 6-8GB";
                RAMStatus = SdRptTbl.StatusType.Warn;
            }
            else
            {
                Message = InstallHostMemory.TotalPhysStr + " physical memory is greater than the required 6GB or recommended 8 GB";
                RAMStatus = SdRptTbl.StatusType.Pass;
            }
            // Exactly one RAMStatus test is added, whichever band the memory falls in.
            AddTest(new RptTestSingleCol("RAMStatus", RAMStatus, Message));
        }

        private void CheckDiskSpace()
        {
            // recommended free disk space is 140GB
            string TestName = "Disc Space";
            string TestText = "Disk Space information";
            List<TestColHeader> Columns = new List<TestColHeader>();
            Columns.Add(new TestColHeader("Drive"));
            Columns.Add(new TestColHeader("Free Space"));
            // Create report test object
            RptTestMultipleCol Test = new RptTestMultipleCol(TestName, TestText, Columns);
            // The test starts as NoData with the shortfall title, and the drive rows below change
            // both.
            Test.Status = SdRptTbl.StatusType.NoData;
            Test.Title = "Available free space is less than required 140GB";
            try
            {
                Sql<FsDriveTbl> Query = new Sql<FsDriveTbl>(Db);
                Query.AddFields(FsDriveTbl.Name_LTH, FsDriveTbl.TypeI, FsDriveTbl.AvailableFreeSpace_LTH, FsDriveTbl.AvailableFreeSpaceI_LTH);
                System.Data.DataTable QueryTable = Query.ExecuteRows();
                // A null or empty result returns before AddTest, so the report then has no
                // disk-space test at all.
                if (QueryTable == null || QueryTable.Rows.Count <= 0)
                {
                    Test.Status = SdRptTbl.StatusType.NoData;
                    Test.Title = "No data found for free space";
                    return;
                }
                foreach (System.Data.DataRow row in QueryTable.Rows)
                {
                    // A drive type that cannot be converted becomes 0 and is skipped. Only type 3
                    // rows are treated as hard drives.
                    int Type = Framework.SdConvert.ChangeType<int>(row.ItemArray[1], 0);
                    // Type - 3: hard drive
                    if (Type == 3)
                    {
                        // Hard drive
                        string DrvName = row.ItemArray[0].ToString();
                        // Column 3 holds the free space as a number of bytes and column 2 its
                        // display form. A value that does not parse throws and lands in the catch
                        // below.
                        ulong FreeSpace = ulong.Parse(row.ItemArray[3].ToString());
                        string FreeSpaceStr = row.ItemArray[2].ToString();
                        SdRptTbl.StatusType Result;
                        // 140 GiB is 150,323,855,360 bytes. Because the comparison is <=, a drive
                        // with exactly that much free space fails.
                        if (FreeSpace <= 140UL * 1024 * 1024 * 1024)
                        {
                            Result = SdRptTbl.StatusType.Fail;
                            // Once a drive has passed, later failing drives do not pull the test
                            // back down. Example: C: at 200 GB then D: at 50 GB stays Pass, and D:
                            // first then C: goes from Fail to Pass. Any hard drive above the limit
                            // therefore makes the test pass.
                            if (Test.Status != SdRptTbl.StatusType.Pass)
                                Test.Status = SdRptTbl.StatusType.Fail;
                        }
                        else
                        {
                            Result= SdRptTbl.StatusType.Pass;
                            Test.Status = SdRptTbl.StatusType.Pass;
                            Test.Title = "Available free space is greater than required 140GB";
                        }
                        // Every hard drive gets its own row with its own result, even when the
                        // overall test has already passed.
                        Test.AddTestRow(new TestRow(Result, DrvName, FreeSpaceStr));
                    }
                }
                AddTest(Test);
            }
            catch(Exception)
            {
                // On an exception the test is still added, as NoData with an error title. Rows
                // added before the failure are kept.
                Test.Status = SdRptTbl.StatusType.NoData;
                Test.Title = "Error in finding disc space";
                AddTest(Test);
            }

        }

        private void CheckCompatibleOS()
        {
            SdSystem System = DbVarClass<SdSystem>.Lookup(Db, Framework.App.Current.ExecutionDir);
            bool Supported = false;
            // Only Win2k3 and Win2k8R2 count as supported. Every other OsType falls through to
            // Fail.
            switch (System.OsType)
            { 
                case Framework.SdOs.OsType.Win2k3:
                    string Sp = System.ServicePack;
                    Supported = true;
                    break;
                case Framework.SdOs.OsType.Win2k8R2:
                    Supported = true;
                    break;
            }
            SdRptTbl.StatusType Result = SdRptTbl.StatusType.NoData;
            if(Supported)
            {
                Result = SdRptTbl.StatusType.Pass;
            }
            else
            {
                Result = SdRptTbl.StatusType.Fail;
            }
            // The message gives only the OS name, whether the check passed or failed.
            string Message = "OS is " + System.Name;
            AddTest(new RptTestSingleCol("OSSupported", Result, Message));
            
        }

    }
}
