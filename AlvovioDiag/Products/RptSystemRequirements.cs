using System;
using System.Collections.Generic;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Checks the computer against a product's install requirements: free space on the system
    /// drive, CPU speed, memory (by OS bitness), screen resolution, .NET and Internet Explorer
    /// versions. Products set the thresholds in their constructor; a threshold left at 0 or null
    /// is not checked. Below a required value is an error, below a recommended one a warning.
    /// </summary>
    public class RptSystemRequirements : ParameterizedReporter
    {
        const long BytesPerMB = 1024 * 1024;

        #region Thresholds

        public int DiskSpaceSystemMBRequired { get; set; }
        public int DiskSpaceSystemMBRecommended { get; set; }

        public int CpuSpeedMHzRequired { get; set; }

        public int RamMB32bitRequired { get; set; }
        public int RamMB32bitRecommended { get; set; }
        public int RamMB64bitRequired { get; set; }
        public int RamMB64bitRecommended { get; set; }

        /// <summary>
        /// Width and height in pixels, written "width:height", such as "1024:768".
        /// </summary>
        public string ResolutionRequired { get; set; }

        /// <summary>
        /// Lowest .NET Framework version, such as "2.0"; any newer version also passes.
        /// </summary>
        public string DotNetVersionRequired { get; set; }

        public int IEMajorVersionRequired { get; set; }

        #endregion

        protected override string ReportName { get { return "SysReq"; } }

        public override SdCmdTbl.Status Run()
        {
            ChkDiskSpace();
            ChkCpuSpeed();
            ChkRam();
            ChkResolution();
            ChkDotNet();
            ChkIE();

            UpdateStatus();

            return SdCmdTbl.Status.Done;
        }

        /// <summary>
        /// Required and recommended limits in one: Error below the required value, Warning below
        /// the recommended one, else OK.
        /// </summary>
        static SdRptTbl.StatusType Compare(long found, long required, long recommended)
        {
            if (required > 0 && found < required)
            {
                return SdRptTbl.StatusType.Error;
            }
            if (recommended > 0 && found < recommended)
            {
                return SdRptTbl.StatusType.Warning;
            }
            return SdRptTbl.StatusType.OK;
        }

        private void ChkDiskSpace()
        {
            if (DiskSpaceSystemMBRequired <= 0 && DiskSpaceSystemMBRecommended <= 0)
            {
                return;
            }

            // The system drive is the drive of the Windows folder, such as "C:\"; none where the
            // machine names no system folder (Mono on Linux), which leaves the disk space unknown.
            string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
            string systemDrive = systemFolder.Length == 0 ? systemFolder : System.IO.Path.GetPathRoot(systemFolder);
            FsDrive drive = null;
            foreach (FsDrive row in FsDrive.LookupList(Db))
            {
                if (string.Equals(row.Name, systemDrive, StringComparison.OrdinalIgnoreCase))
                {
                    drive = row;
                    break;
                }
            }

            if (drive == null)
            {
                AddTest(new RptTestSingleCol("DiskSpace", SdRptTbl.StatusType.Unknown, BuildPluginLT("DiskSpaceUnknown_LT", systemDrive)));
                return;
            }

            long freeMB = drive.AvailableFreeSpace / BytesPerMB;
            SdRptTbl.StatusType status = Compare(freeMB, DiskSpaceSystemMBRequired, DiskSpaceSystemMBRecommended);
            AddTest(new RptTestSingleCol("DiskSpace", status,
                BuildPluginLT("DiskSpace_LT", drive.Name, freeMB, DiskSpaceSystemMBRequired, DiskSpaceSystemMBRecommended)));
        }

        private void ChkCpuSpeed()
        {
            if (CpuSpeedMHzRequired <= 0)
            {
                return;
            }

            Sql sql = new Sql(Db, CpuModel.ToString());
            sql.AddField(CpuModel.MHz_LTH);
            int mhz = 0;
            try
            {
                mhz = sql.ExecuteScalar<int>();
            }
            // No CPU row gives a null scalar, which ExecuteScalar<int> turns into a
            // NullReferenceException rather than a DbException: the speed is unknown either way.
            catch (Exception)
            {
            }

            if (mhz <= 0)
            {
                AddTest(new RptTestSingleCol("CpuSpeed", SdRptTbl.StatusType.Unknown, BuildPluginLT("CpuSpeedUnknown_LT")));
                return;
            }

            SdRptTbl.StatusType status = Compare(mhz, CpuSpeedMHzRequired, 0);
            AddTest(new RptTestSingleCol("CpuSpeed", status, BuildPluginLT("CpuSpeed_LT", mhz, CpuSpeedMHzRequired)));
        }

        private void ChkRam()
        {
            Memory memory;
            SdSystem system;
            try
            {
                memory = DbVarClass<Memory>.Lookup(Db, App.Current.ExecutionDir);
                system = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);
            }
            catch (Exception)
            {
                memory = null;
                system = null;
            }
            // No memory or system record (ScMemory answers nothing under Mono) leaves the RAM unknown.
            if (memory == null || system == null)
            {
                if (RamMB32bitRequired > 0 || RamMB64bitRequired > 0)
                {
                    AddTest(new RptTestSingleCol("Ram", SdRptTbl.StatusType.Unknown, BuildPluginLT("RamUnknown_LT")));
                }
                return;
            }

            bool is64bit = system.Architecture == Framework.SdOs.OsArchitecture.Win64;
            int required = is64bit ? RamMB64bitRequired : RamMB32bitRequired;
            int recommended = is64bit ? RamMB64bitRecommended : RamMB32bitRecommended;
            if (required <= 0 && recommended <= 0)
            {
                return;
            }

            long ramMB = (long)(memory.TotalPhys / (ulong)BytesPerMB);
            SdRptTbl.StatusType status = Compare(ramMB, required, recommended);
            AddTest(new RptTestSingleCol("Ram", status, BuildPluginLT("Ram_LT", ramMB, required, recommended)));
        }

        /// <summary>
        /// The resolution of the primary screen of this computer.
        /// </summary>
        private void ChkResolution()
        {
            if (string.IsNullOrEmpty(ResolutionRequired))
            {
                return;
            }

            string[] parts = ResolutionRequired.Split(':');
            int width, height;
            if (parts.Length != 2 || !int.TryParse(parts[0], out width) || !int.TryParse(parts[1], out height))
            {
                return;
            }

            System.Drawing.Rectangle bounds;
            try
            {
                bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            }
            catch (Exception)
            {
                AddTest(new RptTestSingleCol("Resolution", SdRptTbl.StatusType.Unknown, BuildPluginLT("ResolutionUnknown_LT")));
                return;
            }

            SdRptTbl.StatusType status = (bounds.Width >= width && bounds.Height >= height)
                ? SdRptTbl.StatusType.OK : SdRptTbl.StatusType.Error;
            AddTest(new RptTestSingleCol("Resolution", status,
                BuildPluginLT("Resolution_LT", bounds.Width + "x" + bounds.Height, width + "x" + height)));
        }

        private void ChkDotNet()
        {
            if (string.IsNullOrEmpty(DotNetVersionRequired))
            {
                return;
            }

            SdRptTbl.StatusType status = SdRptTbl.StatusType.Error;
            string versions = string.Empty;
            try
            {
                DotNet dotNet = DbVarClass<DotNet>.Lookup(Db, App.Current.ExecutionDir);
                versions = SdConvert.FromList(dotNet.VersionList, ", ");
                if (dotNet.IsVersionInstalled(DotNetVersionRequired, true))
                {
                    status = SdRptTbl.StatusType.OK;
                }
            }
            catch (Exception)
            {
                status = SdRptTbl.StatusType.Unknown;
            }

            AddTest(new RptTestSingleCol("DotNet", status, BuildPluginLT("DotNet_LT", DotNetVersionRequired, versions)));
        }

        /// <summary>
        /// IE 10 and later keep their version in svcVersion; older ones in Version.
        /// </summary>
        private void ChkIE()
        {
            if (IEMajorVersionRequired <= 0)
            {
                return;
            }

            const string ieKey = @"HKLM\SOFTWARE\Microsoft\Internet Explorer";
            Framework.Win.RegValue value;
            string version = null;
            if (Framework.Win.RegKey.TryGetValue(ieKey, "svcVersion", SystemView.Native, out value) ||
                Framework.Win.RegKey.TryGetValue(ieKey, "Version", SystemView.Native, out value))
            {
                version = value.ToString();
            }

            int major;
            if (string.IsNullOrEmpty(version) || !int.TryParse(version.Split('.')[0], out major))
            {
                AddTest(new RptTestSingleCol("IEVersion", SdRptTbl.StatusType.Unknown, BuildPluginLT("IEVersionUnknown_LT")));
                return;
            }

            SdRptTbl.StatusType status = Compare(major, IEMajorVersionRequired, 0);
            AddTest(new RptTestSingleCol("IEVersion", status, BuildPluginLT("IEVersion_LT", version, IEMajorVersionRequired)));
        }
    }
}
