/*
 * Checks the local machine against Enforce server minimum requirements and records each result as
 * a report test. Run calls five checks in a fixed order: processors, RAM, free disk space,
 * operating system and Oracle package permission. Each check adds its own tests through AddTest.
 * Run then reads the base Status to pick the title key and the command result. Title holds the
 * success key until Run has set it.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class RptInstallReqEnforceServer : Reporter
    {
        /// <summary>
        /// Holds a title key, not display text. Run replaces it with the OK, warning or error
        /// variant once the checks finish.
        /// </summary>
        string _Title = "EnforceMinReq_LT";

        public override SdProdScanTbl.CategoryType Category
        {
            get { return SdProdScanTbl.CategoryType.Config; }
        }

        public override string ShortName
        {
            get { return "Enforce"; }
        }

        public override string Overview
        {
            get
            {
                return string.Empty;
            }
        }

        public override string Problem
        {
            get
            {
                return string.Empty;
            }
        }

        public override string Title
        {
            get
            {
                return _Title;
            }
        }

        /// <summary>
        /// Builds a new one-entry list on each read, pointing to the requirements guide for the
        /// "DLP" object name.
        /// </summary>
        public override List<RptKb> RptKbList
        {
            get
            {
                ObjectName Detail = new ObjectName(this, "DLP");
                List<RptKb> RptList = new List<RptKb>();
                RptList.Add(new RptKb("KBMinReq_LT", Detail, 0, "Alvovio DLP V11 System Requirements and Compatibility Guide", "http://support.example/business/support/index?page=content&id=TECH186321"));
                return RptList;
            }
        }

        /// <summary>
        /// Every check runs, even when an earlier one fails, so the report lists all results.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            CheckProcessorSpeed();
            CheckRAM();
            CheckDiskSpace();
            CheckCompatibleOS();
            CheckDBPermissions();

            // Ok, Warning and Error all count as a completed run and return Success. Only a base
            // status outside these three falls through to the error title and Failed.
            if (base.Status == Tables.SdRptTbl.StatusType.Ok)
            {
                _Title = "EnforceMinReq_LT";
                return SdCmdTbl.Status.Success;
            }
            else if (base.Status == Tables.SdRptTbl.StatusType.Warning)
            {
                _Title = "EnforceMinReqWRN_LT";
                return SdCmdTbl.Status.Success;
            }
            else if (base.Status == Tables.SdRptTbl.StatusType.Error)
            {
                _Title = "EnforceMinReqERR_LT";
                return SdCmdTbl.Status.Success;
            }
            _Title = "EnforceMinReqERR_LT";
            return SdCmdTbl.Status.Failed;
        }

        /// <summary>
        /// Adds up to two tests, for processor count and processor speed.
        /// </summary>
        void CheckProcessorSpeed()
        {
            int count = CpuInfo.CountThreads(Db);
            // Status starts as Na, but every path that reaches AddTest sets it first.
            Tables.SdRptTbl.StatusType Status = Tables.SdRptTbl.StatusType.Na;

            // A count of zero or less is taken as no CPU data, so neither test is added.
            if (count <= 0)
                return;

            // The count comes from CountThreads, so 1 thread gives Warning and 2 or more give Ok.
            if (count < 2)
            {
                Status = Tables.SdRptTbl.StatusType.Warning;
                AddTest(new RptTestSingleCol("ProcessorCount", Status, "Number of processors is less than the required count(2)"));
            }
            else
            {
                Status = Tables.SdRptTbl.StatusType.Ok;
                AddTest(new RptTestSingleCol("ProcessorCount", Status, "Processor count meets system requirements for Enforce server"));
            }

            // This sums Count over each CPU model below 3000 MHz. For example, models {2400 MHz
            // ×4, 3200 MHz ×2} give 4, so the speed test is a Warning even though some processors
            // are fast enough.
            List<CpuModelInfo> cpuList = CpuModelInfo.LookupAll(Db);
            int count_speed_below_3GHz = 0;
            foreach (CpuModelInfo cpu in cpuList)
            {
                if (cpu.MHz < 3000)
                    count_speed_below_3GHz += cpu.Count;
            }
            if (count_speed_below_3GHz > 0)
            {
                Status = Tables.SdRptTbl.StatusType.Warning;
                AddTest(new RptTestSingleCol("ProcessorSpeed", Status, "At least one processor has speed less than 3 GHz"));
            }
            else
            {
                Status = Tables.SdRptTbl.StatusType.Ok;
                AddTest(new RptTestSingleCol("ProcessorSpeed", Status, "Processor speed meets system requirements for Enforce server"));
            }
        }

        /// <summary>
        /// Grades total physical memory into three bands and adds one test.
        /// </summary>
        void CheckRAM()
        {
            Memory memory = Memory.Lookup(Db, App.Current.ExecutionDir);
            Tables.SdRptTbl.StatusType Status = Tables.SdRptTbl.StatusType.Na;
            string msg;
            // The ulong cast makes the product 64-bit. As int, 6×1024×1024×1024 = 6442450944 would
            // overflow. For example, 7 GiB (7516192768 bytes) is at least 6 GiB but under 8 GiB
            // (8589934592), so it gives Warning. Exactly 8 GiB gives Ok.
            if (memory.TotalPhys < (6 * 1024 * 1024 * (ulong)1024))
            {
                msg = memory.TotalPhysStr + " physical memory is less than the required 6GB";
                Status = Tables.SdRptTbl.StatusType.Error;
            }
            else if (memory.TotalPhys < (8 * 1024 * 1024 * (ulong)1024))
            {
                msg = memory.TotalPhysStr + " physical memory is greater than the required 6GB,  but less than recommended 6-8GB";
                Status = Tables.SdRptTbl.StatusType.Warning;
            }
            else
            {
                msg = memory.TotalPhysStr + " physical memory is greater than the required 6GB or recommended 8 GB";
                Status = Tables.SdRptTbl.StatusType.Ok;
            }
            AddTest(new RptTestSingleCol("RAMStatus", Status, msg));
        }

        /// <summary>
        /// Builds one two-column test with a row per qualifying drive, showing its name and
        /// free-space text.
        /// </summary>
        void CheckDiskSpace()
        {
            string testKeyStr = "Disc Space";
            string testTitleStr = "Disk Space information";
            List<TestColHeader> colHeaders = new List<TestColHeader>();
            colHeaders.Add(new TestColHeader("Drive", 0));
            colHeaders.Add(new TestColHeader("Free Space", 0));

            RptTestMultipleCol disgFreeSpace = new RptTestMultipleCol(testKeyStr, testTitleStr, colHeaders);
            // The overall result starts as Error and is switched to Ok once any qualifying drive
            // is over the limit. One large drive is enough, and the other drives keep their own
            // Error rows.
            disgFreeSpace.Status = SdRptTbl.StatusType.Error;
            disgFreeSpace.Title = "Available free space is less than required 500GB";
            try
            {
                Sql<FsDriveTbl> sql = new Sql<FsDriveTbl>(Db);
                sql.AddFields(FsDriveTbl.Name_LTH, FsDriveTbl.TypeI, FsDriveTbl.AvailableFreeSpace_LTH, FsDriveTbl.AvailableFreeSpaceI_LTH);
                System.Data.DataTable dt = sql.ExecuteRows(DbException.Throw.Yes);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        int driveType = SdConvert.ChangeType<int>(dr.ItemArray[1], 0);
                        // Only rows whose type column equals 3 are graded. Rows of any other type
                        // are skipped without a row.
                        if (driveType == 3)
                        {
                            string driveName = dr.ItemArray[0].ToString();
                            // Column 3 must parse as a byte count. A null or non-numeric value
                            // throws and ends in the catch below, while column 2 is only shown as
                            // text.
                            UInt64 freeSpaceInBytes = UInt64.Parse(dr.ItemArray[3].ToString());
                            string freeSpaceString = dr.ItemArray[2].ToString();
                            SdRptTbl.StatusType testStatus;
                            // The limit is 500 GiB, or 536870912000 bytes, and a drive with
                            // exactly that much free space still gets Error.
                            if (freeSpaceInBytes <= (500 * 1024 * 1024 * (UInt64)1024))
                            {
                                testStatus = Tables.SdRptTbl.StatusType.Error;
                            }
                            else
                            {
                                testStatus = Tables.SdRptTbl.StatusType.Ok;
                                disgFreeSpace.Status = Tables.SdRptTbl.StatusType.Ok;
                                disgFreeSpace.Title = "Available free space is greater than required 500GB";
                            }
                            disgFreeSpace.AddTestRow(new TestRow(testStatus, driveName, freeSpaceString));
                        }
                    }
                    // The test is added only here, after all rows, so it includes every graded
                    // drive.
                    AddTest(disgFreeSpace);
                }
                else
                {
                    // When the query returns nothing, AddTest is not called, so no disk test
                    // appears in the report.
                    disgFreeSpace.Status = Tables.SdRptTbl.StatusType.Na;
                    disgFreeSpace.Title = "No data found for free space";
                }
            }
            catch (Exception)
            {
                // Any failure in the query, conversion or parsing ends here. The status becomes Na
                // and the test is added with whatever rows were added before the failure.
                disgFreeSpace.Status = Tables.SdRptTbl.StatusType.Na;
                disgFreeSpace.Title = "Error in finding disc space";
                AddTest(disgFreeSpace);
            }
        }

        /// <summary>
        /// Only WinServer2008 and WinServer2008_R2_64 count as compatible. Every other OsType,
        /// including unknown ones, falls to Error.
        /// </summary>
        void CheckCompatibleOS()
        {
            SdSystem sdSys = SdSystem.Lookup(Db, App.Current.ExecutionDir);
            bool IsCompatibleOs = false;
            switch (sdSys.OsType)
            {
                case SdOs.OsType.WinServer2008:
                    String servicePack = sdSys.ServicePack;
                    IsCompatibleOs = true;
                    break;
                case SdOs.OsType.WinServer2008_R2_64:
                    IsCompatibleOs = true;
                    break;
            }

            Tables.SdRptTbl.StatusType Status = Tables.SdRptTbl.StatusType.Na;
            if (IsCompatibleOs)
            {
                Status = Tables.SdRptTbl.StatusType.Ok;
            }
            else
            {
                Status = Tables.SdRptTbl.StatusType.Error;
            }

            // The message shows the OS name whatever the result, so the reader can see which
            // system failed.
            AddTest(new RptTestSingleCol("OSSupported", Status, "OS is " + sdSys.Name));
        }

        /// <summary>
        /// Checks whether PUBLIC has EXECUTE on DBMS_LOB in the local Oracle database, between
        /// TransactionBegin and TransactionEnd on Db.
        /// </summary>
        void CheckDBPermissions()
        {
            Tables.SdRptTbl.StatusType Status = Tables.SdRptTbl.StatusType.Na;
            DbAccess oraDb = null;
            Sql.TransactionBegin(Db);
            try
            {
                // DBPresent is stored as a string. A missing, empty or "false" value gives Warning
                // without connecting. A value that bool.Parse cannot read throws and ends up as Na
                // in the catch.
                string hasDb = SdProdVar.Get<string>(Db, EnforceVar.DBPresent, "Enforce");
                if (string.IsNullOrEmpty(hasDb) || !bool.Parse(hasDb))
                {
                    Status = Tables.SdRptTbl.StatusType.Warning;
                    AddTest(new RptTestSingleCol("DBUserPermissions", Status, "Oracle database not installed locally"));
                }
                else
                {
                    // GetOraDb returns null when the connection cannot be opened, and that case is
                    // reported as Na.
                    oraDb = Utils.GetOraDb(Db);
                    if (oraDb != null)
                    {
                        // No returned row means the execute privilege is not granted, which is
                        // reported as Error; a returned row reports Ok.
                        object res = oraDb.ExecuteScalar("select PRIVILEGE from ALL_TAB_PRIVS where TABLE_NAME ='DBMS_LOB' and GRANTEE = 'PUBLIC' and PRIVILEGE = 'EXECUTE'");
                        if (res == null || res is DBNull)
                        {
                            Status = Tables.SdRptTbl.StatusType.Error;
                            AddTest(new RptTestSingleCol("DBUserPermissions", Status, "Oracle DB User does not have execute permissions on DBMS_LOB package"));
                        }
                        else
                        {
                            Status = Tables.SdRptTbl.StatusType.Ok;
                            AddTest(new RptTestSingleCol("DBUserPermissions", Status, "Oracle DB User has execute permissions on DBMS_LOB package"));
                        }
                    }
                    else
                    {
                        Status = Tables.SdRptTbl.StatusType.Na;
                        AddTest(new RptTestSingleCol("DBUserPermissions", Status, "Could not check Oracle DB permissions."));
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text goes only to the debug log, and the report shows the generic
                // message.
                Status = Tables.SdRptTbl.StatusType.Na;
                DebugLog.Current.Write(DebugLog.EntryType.Error, ex.Message);
                AddTest(new RptTestSingleCol("DBUserPermissions", Status, "Could not check Oracle DB permissions."));
            }
            finally
            {
                Sql.TransactionEnd(Db);
                if (oraDb != null) oraDb.Close();
            }
        }

    }
}
