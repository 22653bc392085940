using System;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
	/// <summary>
	/// Reports the system requirements for installing the console.
	/// </summary>
	public class RPI_ConsoleInstallReq_12_1 : RptSystemRequirements
	{
		#region Manifest

		/// <summary>
		/// Returns the title of the report.
		/// </summary>
		public override string Title
		{
			get { switch (Status)
                {
                    case SdRptTbl.StatusType.Info:
                        // Info, Warning and Error get console-specific titles; any other status
                        // uses the base title.
                        return LT.ConsoleInstallReq_TitleOk_LT;
                    case SdRptTbl.StatusType.Warning:
                        return LT.ConsoleInstallReq_TitleWarn_LT;
                    case SdRptTbl.StatusType.Error:
                        return LT.ConsoleInstallReq_TitleError_LT;
                    default:
                        break;
                }
                return base.Title;
            }
		}

		#endregion Manifest

		/// <summary>
        /// RPI_ConsoleInstallReq_12_1.
		/// </summary>
        public RPI_ConsoleInstallReq_12_1()
            : base()
        {
            Name = "EPConsole_ReportInstallReq";
            SetCategory = SdProdScanTbl.CategoryType.RpdInstall;
            SetShortName = "EPConsole";
            LTPrefix = "EPConsole_SysReq";
            // Sizes are in MB (8192 MB is 8 GB); the resolution is given as width:height.
            DiskSpaceSystemMBRequired = 8192;
            RamMB32bitRequired = 1024;
            RamMB32bitRecommended = 2048;
            RamMB64bitRequired = 2048;
            RamMB64bitRecommended = 4096;
            ResolutionRequired = "800:600";
            IEMajorVersionRequired = 7;

        }

		/// <summary>
		/// Reports the test that were run.
		/// </summary>
        /// <remarks>Called by ScriptObject.Runner().</remarks>
        public override SdCmdTbl.Status Run()
        {
            // TECH163806
            AddKb("EPConsole_RPI_ConsoleInstallReq_KBTitle_LT", 0, "EPConsole_RPI_ConsoleInstallReq_Purpose_LT", "TECH163806");

            // The base checks run first. The status they return is returned unchanged, so the
            // extra tests below only add report rows.
            SdCmdTbl.Status ret = base.Run();

            // Candidate tests
            WarnIfClusterService();
            InfoIfXP();
            ErrorIfConflictingClient();
            ErrorIfConflictingManager();

            AddAdditionalReports();

            return ret;
        }

        /// <summary>
        /// This methods warns if Cluster Service is installed.
        /// </summary>
        private void WarnIfClusterService()  
        {
            try
            {    SdSystem s = Tables.DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);
                // The match uses the lowered system name, so any casing of "cluster server"
                // matches.
                if( s.Name.ToLowerInvariant().Contains ("cluster server") )
                { 
                    AddTest (new RptTestSingleCol("ClusterServer", SdRptTbl.StatusType.Warning, LTPrefix + "_Cluster_LT"));
                }
            }
            catch{}

        }

        /// <summary>
        /// This method reports that we are on Windows XP.
        /// </summary>
        private void InfoIfXP()
        {
            try
            {
                SdSystem tblSys = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);
                // Only the Windows_XP_x64 OS type triggers this note.
                if (tblSys.OsType == SdOs.OsType.Windows_XP_x64)
                {
                    AddTest(new RptTestSingleCol("OnXP", SdRptTbl.StatusType.Value, LTPrefix + "_OnXP_LT"));
                }
            }
            catch { }
        }

        /// <summary>
        /// Error if there is another Client installed other than the one EPConsole ships.
        /// </summary>
        private void ErrorIfConflictingClient()
        {
            try
            {
                SdProd EpClient = SdProd.Lookup(Db, SdProdTbl.NameType.EPClient);
                if (EpClient.Status == SdProdTbl.ProductStatus.Installed)
                {
                    SdVersion currVersion = new SdVersion(SdVersion.Type.Product, EpClient.Version);
                    // A client older than the expected major version gives a warning. The second
                    // check repeats it against the older expected version, and both messages quote
                    // expectedClientMajorVersion.
                    if (currVersion.CompareTo(EpConsoleTools.expectedClientMajorVersion) == SdVersion.Result.OlderVersion)
                    {
                        AddTest(new RptTestSingleCol("ClientInstalled", SdRptTbl.StatusType.Warning, BuildLT("ClientConflict", EpClient.Name, EpClient.Version, LT.EPConsole_LT, EpConsoleTools.expectedClientMajorVersion)));
                    }
                    else if(currVersion.CompareTo(EpConsoleTools.ExpectedOldClientMajorVersion) == SdVersion.Result.OlderVersion)
                    {
                        AddTest(new RptTestSingleCol("ClientInstalled", SdRptTbl.StatusType.Warning, BuildLT("ClientConflict", EpClient.Name, EpClient.Version, LT.EPConsole_LT, EpConsoleTools.expectedClientMajorVersion)));
                    }
                }
            }
            catch
            {}
        }


        /// <summary>
        /// Error if there is an unacceptable manager (client).
        /// </summary>
        private void ErrorIfConflictingManager()
        {
            // Unlike the other checks this has no try/catch, so a lookup or version failure
            // escapes Run.
            SdProd EpConsole = SdProd.Lookup(Db, SdProdTbl.NameType.EPConsole);
            //If EPConsole is installed check the version
            if (EpConsole.Status == SdProdTbl.ProductStatus.Installed)
            {
                SdVersion currVersion = new SdVersion(SdVersion.Type.Product, EpConsole.Version);
                // An older manager is an upgrade and a newer one a downgrade; both give a warning,
                // and only a matching version is Info.
                if (currVersion.CompareTo (EpConsoleTools.expectedManagerMajorVersion) == SdVersion.Result.OlderVersion)
                {
                    // EPConsole 12.x is on this system, we are installing 12.1:  Treat as an upgrade. We will set it to warning, but consider it acceptable.
                      AddTest (new RptTestSingleCol("MgrInstalled", SdRptTbl.StatusType.Warning, BuildLT("MgrUpgrade", EpConsole.Name, EpConsole.Version, LT.EPConsole_LT, EpConsoleTools.expectedManagerMajorVersion)));
                }
                else if (currVersion.CompareTo(EpConsoleTools.expectedManagerMajorVersion) == SdVersion.Result.SameVersion)
                {	// Tested, and no error
                    AddTest (new RptTestSingleCol("MgrInstalled", SdRptTbl.StatusType.Info, BuildLT("MgrInstalled", EpConsole.Name, EpConsole.Version, LT.EPConsole_LT, EpConsoleTools.expectedManagerMajorVersion)));
                }
                else 
                {	// Tested, and there is a NewerVersion
                        AddTest (new RptTestSingleCol("MgrInstalled", SdRptTbl.StatusType.Warning, BuildLT("MgrDowngrade", EpConsole.Name, EpConsole.Version, LT.EPConsole_LT, EpConsoleTools.expectedManagerMajorVersion)));
                }
            }
        }

        /// <summary>
        /// A utility function to build a localized string from parts.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private string BuildLT(string id, params string[] args)
        {
            // Produces "| EPConsole_SysReq_<id>_LT|arg1|arg2..."; for example, id "MgrUpgrade"
            // with args "A" and "B" gives "| EPConsole_SysReq_MgrUpgrade_LT|A|B".
            string ret = "| EPConsole_SysReq_" + id + "_LT";

            foreach (var arg in args)
            {
                ret += "|" + arg;
            }

            return ret;
        }

    }
}
