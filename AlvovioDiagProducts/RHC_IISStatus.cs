/*
 * Checks how IIS is set up for the EPConsole web site, working from data already scanned into the
 * database, and records each finding as a report test. Run first finds the IIS sites whose server
 * or secure bindings use the configured SEPM IIS port and stores their directory row ids in
 * SEPMSites. The later checks walk those sites and their default virtual directories to compare
 * application pools, access flags, anonymous authentication, physical paths and script maps with
 * expected values. Checks that do not depend on the site list cover the default pool's identity
 * and two local privileges for the LOCAL SERVICE and NETWORK SERVICE accounts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Microsoft.Win32;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{

    /// <summary>
    /// Class for Checking IIS Site Status Check.
    /// </summary>
    public class RHC_IISStatus : Reporter
    {
        #region Properties

        /// <summary>
        /// Reporter Name.  Do not Localize.
        /// </summary>
        public override String ShortName      { get { return "EPConsole"; } }

        /// <summary>
        /// Category of Product.
        /// </summary>
        public override SdProdScanTbl.CategoryType 
                       Category   { get { return SdProdScanTbl.CategoryType.Database; } }


        /// <summary>
        /// Short User Friendly Overview of Report.
        /// 2-3 Sentances.
        /// </summary>
        public override String Overview   { get {
            return "";
        } }


        /// <summary>
        /// A Description of the Problem that this Reporter should detect.
        /// This String must contain a best guess as to the root cause of problem.
        /// </summary>
        public override String Problem { get { return System.String.Empty; } }


        /// <summary>
        /// Title describing the current state of the system in relation to this RptKb.
        /// This Title describes he current situation and never fails.
        /// This should reference the EPConsole site by name.
        /// </summary>
        public override String Title      { 
            get {
                // The title is built from pipe-separated pieces; Good and Error differ only in the
                // middle piece ("" or "not"), and Warning or any other status gives the plain
                // unknown key.
                if (Status == SdRptTbl.StatusType.Good)
                    return "| EPConsole_RHC_IISStatusTitle_LT| |EPConsole_LT|";
                else if (Status == SdRptTbl.StatusType.Error)
                    return "| EPConsole_RHC_IISStatusTitle_LT|not|EPConsole_LT|";
                else
                    return "EPConsole_RHC_IISStatusUnknown_LT";
            } 
        }


        /// <summary>
        /// List of KB Doc reference this Report.  Should be at least one.
        /// </summary>
        public override List<RptKb> RptKbList {
            get {
                // A new list is built on every read, and it always holds exactly one entry.
                List<RptKb> rptKbs = new List<RptKb>();
                rptKbs.Add(NewKb("EPConsole_RHC_IISStatus_KBTitle1_LT", 0, "", "TECH104777"));
                return rptKbs;
            }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Constructor.  Must use Execute.
        /// </summary>
        public RHC_IISStatus()
        {
            // Each instance starts with an empty site list, and SepMPortAndWebSite fills it during
            // Run. Every site-based check tests Count, so an empty list makes them add nothing.
            SEPMSites = new List<Int64>();
        }

        #endregion


        /// <summary>
        /// Holds the ParentId of each binding property whose port matched; the checks later pass
        /// these values to IISDir.LookupByRowId as the site's directory row. A site shows up once
        /// for each matching binding row, so a site whose ServerBindings and SecureBindings both
        /// match is checked twice.
        /// </summary>
        private List<Int64> SEPMSites;

        /// <summary>
        /// Members keep their declared order, so they are 0 to 3. ChkAppPoolIdentity casts the
        /// stored integer straight to this type, and reordering the members would change how every
        /// stored value is read.
        /// </summary>
        private enum AppPoolIdentityType
        {
            LocalSystem,
            LocalService,
            NetworkService,
            SpecifiedUserAccount
        }

        /// <summary>
        /// Runs this Reporter.  Assumes the Database has already been Scanned and is up to date.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            // Must run first, because every site-based check below reads the SEPMSites list it
            // fills.
            SepMPortAndWebSite();

            string version = SdProd.GetVersion(Db, "MsftIIS");
            // Both app-pool checks are skipped when no version is recorded or when the version
            // text contains " 5.0", including the leading space. Any other non-empty version runs
            // them.
            if (!String.IsNullOrEmpty(version) && !version.Contains(" 5.0"))
            {
                ChkAppPools();
                ChkAppPoolIdentity();
            }

            // These checks run whatever the IIS version. Run returns Ok in every case, and results
            // are reported only through the tests added.
            ChkPerms();
            ChkLocalPriv();
            ChkAnonAccess();
            ChkVDirPaths();
            ChkScriptMaps();

            return SdCmdTbl.Status.Ok;
        }

        private void SepMPortAndWebSite()
        {
            try
            {
                // If the port lookup yields null, reading sepmPorts.Port throws. The catch then
                // ends the scan and no IISWebsite test is added.
                SEPMConfigPort sepmPorts = SEPMConfigPort.LookupConfigPort(Db, "SEPM", "IIS");
                bool bPortChanged = false;
                ICollection<IISProperty> IISProps
                  =
                TableRow<IISProperty, IISPropertyTbl>.LookupList(Db, new SqlWhere("Name in ('ServerBindings', 'SecureBindings')"));
                foreach (IISProperty IISProp in IISProps)
                {
                    // Bindings are stored as colon-separated text, IP:port:host. Empty pieces are
                    // kept, so ":8014:" and "10.0.0.1:8014:" both give the port in values[1].
                    string[] values = IISProp.Value.Split(new char[] { ':' });
                    if (values != null && values.Length >= 2)
                    {
                        // A non-numeric port piece makes int.Parse throw. The catch below then
                        // ends the whole scan, so no "IISWebsite" test is added and SEPMSites
                        // keeps only the sites found so far.
                        int port = int.Parse(values[1]);
                        if (port == sepmPorts.Port)
                        {
                            bPortChanged = true;
                            // ParentId links the binding to the site directory row that owns it.
                            SEPMSites.Add(IISProp.ParentId);
                        }
                    }
                }
                // The same IISWebsite test is added with Good status in both branches. Only the
                // title key shows whether a site was found on the configured port.
                if (bPortChanged)
                {
                    string title = "EPConsole_RHC_IISStatus_WebSiteTest_LT";
                    AddTest(new RptTestSingleCol("IISWebsite",
                             SdRptTbl.StatusType.Good,
                             title));
                }
                else
                {
                    string title = "EPConsole_RHC_IISStatus_WebSiteTestNo_LT";
                    AddTest(new RptTestSingleCol("IISWebsite",
                             SdRptTbl.StatusType.Good,
                             title));
                }

            }
            catch (Exception)
            {
            }
        }

        private void ChkAppPools()
        {
            // Returns without adding a test when the binding scan found no site.
            if (SEPMSites == null || SEPMSites.Count <= 0)
            {
                return;
            }

            foreach (Int64 rowId in SEPMSites)
            {
                Tables.IISDir IISDir = Tables.IISDir.LookupByRowId(Db, rowId);
                // The clause lists the RowIds of the site directory, its ROOT and each known
                // virtual directory that exists in the scan, for example "'12', '15'".
                string inClause = BuildInClause(IISDir.Path);
                Sql sql = new Sql(Db, "IISPropertyTbl");

                string strSql = string.Format("select Distinct Value from IISPropertyTbl where Name='AppPoolId' and ParentIdFk in({0})", inClause);
                // Distinct pool ids are collected over all those directories together, so two
                // directories sharing a pool produce one test.
                DataTable dt = Sql.ExecuteRows(Db, strSql, DbException.Throw.Yes);


                if (dt == null || dt.Rows.Count <= 0)
                {
                    AddTest(new RptTestSingleCol("IISAppPool",
                            SdRptTbl.StatusType.Error,
                                 "EPConsole_RHC_IISStatus_AppPoolTest2_LT"));
                    // This return leaves the whole method, so any further sites in SEPMSites get
                    // no app-pool test.
                    return;
                }
                else
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        string AppPoolID = row[0].ToString();
                        bool bDefaultPool = false;
                        // Pool ids are compared with their trailing semicolon, so only a value
                        // starting with exactly "DefaultAppPool;" counts as the default pool.
                        if (AppPoolID.StartsWith("DefaultAppPool;")) 
                        {
                            bDefaultPool = true;
                        }
                        // The location list comes from the same in-clause for every pool, so each
                        // pool's test lists all of the site's found directories.
                        AddAppPoolTest(AppPoolID, GetAppPoolLocations(bDefaultPool, inClause), bDefaultPool);
                    }
                }
                
            }
        }
        // build a new in clause
        private string BuildInClause(String RootLocation)
        {
            // Builds a list of quoted metabase paths, searches IISDirTbl for them, and returns the
            // matching RowIds as a quoted, comma-separated list. When no path matches, it returns
            // an empty string.
            StringBuilder sbClause = new StringBuilder();

            string strClause = "";
            // Single quotes are doubled because the paths are pasted into SQL text. A null root is
            // treated as an empty path.
            string safeRoot = (RootLocation ?? "").Replace("'", "''");
            sbClause.Append(string.Format("'{0}'", safeRoot)); //First record doesn't need a comma
            foreach (string Path in EPConsoleVDirs.VDirNames)
            {
                // Any name beginning with "root" maps to the site's ROOT directory itself. For
                // example, root "A" with names "root" and "b" gives "'A', 'A/ROOT', 'A/ROOT/b'".
                if (Path.StartsWith("root"))
                {
                    strClause = string.Format(", '{0}/ROOT'", safeRoot);
                }
                else
                {
                    strClause = string.Format(", '{0}/ROOT/{1}'", safeRoot, Path.Replace("'", "''"));
                }
                sbClause.Append(strClause);
            }

            string strWhereClause = string.Format("Path in ( {0} )   ", sbClause.ToString());
            Sql sql = new Sql(Db, IISDirTbl.ToString());
            sql.Where.Clause = strWhereClause;

            ICollection<Tables.IISDir> list = TableRow<Tables.IISDir, IISDirTbl>.LookupList(sql);
            StringBuilder sb = new StringBuilder();

            // The first id goes in without a leading comma, and each later one is prefixed with ",
            // ", giving "'12', '15'".
            bool bFirst = true;
            foreach (Tables.IISDir dir in list)
            {
                if (bFirst)
                {
                    sb.Append(string.Format("'{0}'", dir.RowId));
                    bFirst = false;
                }
                else
                {
                    sb.Append(string.Format(", '{0}'", dir.RowId));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Turns the RowId list from BuildInClause back into directory paths, in the order the
        /// lookup returns them.
        /// </summary>
        private List<string> GetAppPoolLocations(bool bDefaultPool, string inClause)
        {
            List<string> lstLoc = new List<string>();

            //locations
            Sql sql = new Sql(Db);

            sql.Where.Clause = string.Format("RowId in ({0})",
                                             inClause);
            
            ICollection<Tables.IISDir> IISDirs
               = TableRow<Tables.IISDir, IISDirTbl>.LookupList(sql);
            foreach (Tables.IISDir dir in IISDirs)
            {
                lstLoc.Add(dir.Path);
            }
            return lstLoc;
        }

        /// <summary>
        /// Adds one multi-column test per pool, with one row per directory location. An empty
        /// location list still adds the test, with no rows.
        /// </summary>
        private void AddAppPoolTest(string AppPoolID, List<string> Locations, bool bDefaultPool)
        {
            string title = "| EPConsole_RHC_IISStatus_AppPoolTest1_LT" + "|" + AppPoolID + "|";
            RptTestMultipleCol rptCol = new RptTestMultipleCol("AppPoolTest",
                                                         title,
                                                         new List<TestColHeader> { new TestColHeader("Location_LT", 0) });
            // Every row is Error unless the pool is the default one, in which case every row is
            // Good.
            SdRptTbl.StatusType stat = SdRptTbl.StatusType.Error;

            if (bDefaultPool)
            {
                stat = SdRptTbl.StatusType.Good;
            }

            foreach (string location in Locations)
            {
                rptCol.AddTestRow(new TestRow(stat, location));
            }

            AddTest(rptCol);

        }

        /// <summary>
        /// Looks only at the directory row named DefaultAppPool and does not use the site list. A
        /// missing row or property throws, the catch swallows it, and no identity test is added.
        /// </summary>
        private void ChkAppPoolIdentity()
        {
            try
            {
                SqlWhere sql = new SqlWhere("Name='DefaultAppPool'");
                Tables.IISDir IISDir = TableRow<Tables.IISDir, IISDirTbl>.Lookup(Db, sql);
                IISProperty IISProp = IISDir.LookupProperty(Db, "AppPoolIdentityType", false);
                // The stored integer is cast without a range check. For example, 2 gives
                // NetworkService, and 7 stays an unnamed value that falls to the Error branch
                // below.
                AppPoolIdentityType identity = (AppPoolIdentityType)IISProp.GetIntValue();
                // LocalSystem (0) and NetworkService (2) are Good, and SpecifiedUserAccount (3) is
                // a Warning. LocalService (1) and any out-of-range value are Errors.
                if (AppPoolIdentityType.LocalSystem == identity || AppPoolIdentityType.NetworkService == identity)
                {
                    string title = "| EPConsole_RHC_IISStatus_AppPoolIDTest1_LT" + "|" + System.Enum.GetName(typeof(AppPoolIdentityType), identity) + "|";
                    AddTest(new RptTestSingleCol("AppPoolIdentityTest",
                             SdRptTbl.StatusType.Good,
                             title));

                }
                else if (AppPoolIdentityType.SpecifiedUserAccount == identity)
                {
                    string title = "| EPConsole_RHC_IISStatus_AppPoolIDTest2_LT" + "|" + System.Enum.GetName(typeof(AppPoolIdentityType), identity) + "|";
                    AddTest(new RptTestSingleCol("AppPoolIdentityTest",
                             SdRptTbl.StatusType.Warning,
                             title));
                }
                else
                {
                    // For a value with no member, Enum.GetName returns null, and the concatenation
                    // leaves that title piece empty.
                    string title = "| EPConsole_RHC_IISStatus_AppPoolIDTest3_LT" + "|" + System.Enum.GetName(typeof(AppPoolIdentityType), identity) + "|";
                    AddTest(new RptTestSingleCol("AppPoolIdentityTest",
                             SdRptTbl.StatusType.Error,
                             title));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds one ChkPermissions test per site, with a row for each default virtual directory
        /// giving its expected and actual execution permissions.
        /// </summary>
        private void ChkPerms()
        {
            if (SEPMSites == null || SEPMSites.Count <= 0)
            {
                return;
            }

            foreach (Int64 rowId in SEPMSites)
            {
                Tables.IISDir IISDir = Tables.IISDir.LookupByRowId(Db, rowId);
                RptTestMultipleCol newTest = new RptTestMultipleCol("ChkPermissions",
                                                              "EPConsole_RHC_IISStatus_VDirPermsTest1_LT",
                                                              new List<TestColHeader> {
                                                              new TestColHeader("Location_LT", 0),
                                                              new TestColHeader("Expected_LT", 0),
                                                              new TestColHeader("Actual_LT", 0) });

                foreach (EPConsoleVDir VDir in EPConsoleVDirs.DefaultVDirs)
                {
                    try
                    {
                        string strPath;
                        // Only a name exactly equal to "root" maps to the ROOT directory; any
                        // other name becomes ROOT/name.
                        if (VDir.Name.CompareTo("root") == 0)
                        {
                            strPath = string.Format("{0}/ROOT", IISDir.Path);
                        }
                        else
                        {
                            strPath = string.Format("{0}/ROOT/{1}", IISDir.Path, VDir.Name);
                        }

                        Tables.IISDir IISVDir = Tables.IISDir.LookupByPath(Db, strPath);

                        // A missing directory or a missing AccessFlags property gives an Error row
                        // showing the expected flags and "Not found".
                        if (IISVDir == null)
                        {
                            newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Error,
                                                           strPath, VDir.ExecutionPerms.ToString(), "Not found"));
                            continue;
                        }

                        IISProperty IISProp = IISVDir.LookupProperty(Db, "AccessFlags", false);


                        if (IISProp == null)
                        {
                            newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Error,
                                                           strPath, VDir.ExecutionPerms.ToString(), "Not found"));
                            continue;
                        }

                        AccessFlags accessFlags = (AccessFlags)IISProp.GetIntValue();

                        // Passes when every expected bit is set, so extra bits still pass. For
                        // example, expected Read|Script against actual Read|Script|Execute is Good
                        // and shows "Script Only" against "Script and Executables".
                        if ((accessFlags & VDir.ExecutionPerms) == VDir.ExecutionPerms)
                        {
                            newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Good,
                                                           strPath,
                                                           AccessFlagString(VDir.ExecutionPerms),
                                                           AccessFlagString(accessFlags)));
                        }
                        else
                        {
                            newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Error,
                                                           strPath,
                                                           AccessFlagString(VDir.ExecutionPerms),
                                                           AccessFlagString(accessFlags)));
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception while checking one directory becomes an Error row and the
                        // loop moves on. This row's location joins the site path and VDir.Path
                        // instead of the ROOT-based path.
                        newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Error,
                                                       IISDir.Path + "/" + VDir.Path, AccessFlagString(VDir.ExecutionPerms), "Not found"));
                    }
                }
                AddTest(newTest);
            }
        }

        /// <summary>
        /// Reduces the flags to three labels, and bits outside Read, Execute and Script do not
        /// affect the result. Read|Execute|Script gives "Script and Executables", Read|Script gives
        /// "Script Only", and Read alone or Execute|Script without Read gives "None".
        /// </summary>
        private string AccessFlagString(AccessFlags value)
        {
            if ((value & (AccessFlags.AccessRead | AccessFlags.AccessExecute | AccessFlags.AccessScript)) == (AccessFlags.AccessRead | AccessFlags.AccessExecute | AccessFlags.AccessScript))
            {
                return "Script and Executables";
            }
            else if ((value & (AccessFlags.AccessRead | AccessFlags.AccessScript)) == (AccessFlags.AccessRead | AccessFlags.AccessScript))
            {
                return "Script Only";
            }
            else
            {
                return "None";
            }
        }

        private void ChkLocalPriv()
        {
            // The system record is keyed by the current execution directory. There is no catch
            // here, so a failed lookup leaves this method by exception.
            SdSystem sys = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);

            // On the Windows8 OS type, neither privilege is checked and no LSAPolicy test is
            // added.
            if (sys.OsType == SdOs.OsType.Windows8)
            {
                return;
            }
            
            CheckPriv("SeIncreaseQuotaPrivilege", "EPConsole_RHC_IISStatus_LocalPrivTest1_LT");            
            CheckPriv("SeAssignPrimaryTokenPrivilege", "EPConsole_RHC_IISStatus_LocalPrivTest2_LT");            

        }

        /// <summary>
        /// Adds one LSAPolicy test when both accounts agree and two when they differ. For example,
        /// only LOCAL SERVICE holding the privilege gives a Good row for LOCAL SERVICE and an Error
        /// row for NETWORK SERVICE.
        /// </summary>
        private void CheckPriv(string PrivName, string PrivFullName)
        {
            bool bLSFound = LSAUserRights.CheckUserPrivilege(Db,
                                                              "LOCAL SERVICE",
                                                              PrivName);
            bool bNSFound = LSAUserRights.CheckUserPrivilege(Db,
                                                              "NETWORK SERVICE",
                                                              PrivName);

            // Both accounts holding the privilege gives one Good test that names both accounts.
            if ( bLSFound && bNSFound )
            {
                string strTitle = "| EPConsole_RHC_IISStatus_LocalPrivTest3_LT|" + PrivFullName + "|LOCAL SERVICE, NETWORK SERVICE|";
                AddTest(new RptTestSingleCol("LSAPolicy",
                                         SdRptTbl.StatusType.Good,
                                         strTitle));

            }
            else if( !bNSFound && !bLSFound)
            {
                string strTitle = "| EPConsole_RHC_IISStatus_LocalPrivTest4_LT|" + PrivFullName + "|LOCAL SERVICE, NETWORK SERVICE|";
                AddTest(new RptTestSingleCol("LSAPolicy",
                                         SdRptTbl.StatusType.Error,
                                         strTitle));                

            }
            else
            {
                if (bLSFound)
                {
                    string strTitle = "| EPConsole_RHC_IISStatus_LocalPrivTest3_LT|" + PrivFullName + "|LOCAL SERVICE|";
                    AddTest(new RptTestSingleCol("LSAPolicy",
                                             SdRptTbl.StatusType.Good,
                                             strTitle));

                }
                else
                {
                    string strTitle = "| EPConsole_RHC_IISStatus_LocalPrivTest4_LT|" + PrivFullName + "|LOCAL SERVICE|";
                    AddTest(new RptTestSingleCol("LSAPolicy",
                                             SdRptTbl.StatusType.Error,
                                             strTitle));
                }


                if (bNSFound)
                {
                    string strTitle = "| EPConsole_RHC_IISStatus_LocalPrivTest3_LT|" + PrivFullName + "|NETWORK SERVICE|";
                    AddTest(new RptTestSingleCol("LSAPolicy",
                                             SdRptTbl.StatusType.Good,
                                             strTitle));
                }
                else
                {
                    string strTitle = "| EPConsole_RHC_IISStatus_LocalPrivTest4_LT|" + PrivFullName + "|NETWORK SERVICE|";
                    AddTest(new RptTestSingleCol("LSAPolicy",
                                             SdRptTbl.StatusType.Error,
                                             strTitle));
                        
                }
            }
        }

        /// <summary>
        /// Adds one ChkAnnonAccess test per site, showing for each default virtual directory
        /// whether anonymous access is on and, if so, the stored user name.
        /// </summary>
        private void ChkAnonAccess()
        {

            if (SEPMSites == null || SEPMSites.Count <= 0)
            {
                return;
            }
                        
            foreach (Int64 rowId in SEPMSites)
            {
                Tables.IISDir IISDir = Tables.IISDir.LookupByRowId(Db, rowId);
                RptTestMultipleCol newTest = new RptTestMultipleCol("ChkAnnonAccess",
                                                               "",
                                                               new List<TestColHeader> {
                                                               new TestColHeader("Location_LT", 0),
                                                               new TestColHeader("Status_LT", 0),
                                                               new TestColHeader("AnnonUser_LT", 0) });

                foreach (EPConsoleVDir VDir in EPConsoleVDirs.DefaultVDirs)
                {
                    string strPath;
                    if (VDir.Name.CompareTo("root") == 0)
                    {
                        strPath = string.Format("{0}/ROOT", IISDir.Path);
                    }
                    else
                    {
                        strPath = string.Format("{0}/ROOT/{1}", IISDir.Path, VDir.Name);
                    }

                    Tables.IISDir IISVDir = Tables.IISDir.LookupByPath(Db, strPath);
                    // A missing directory or a missing AuthFlags property is the only Error case
                    // in this check, and it shows "Not found" in the status column.
                    if (IISVDir == null)
                    {
                        newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Error, strPath, "Not found", ""));
                        continue;
                    }

                    IISProperty IISProp = IISVDir.LookupProperty(Db, "AuthFlags", false);

                    if (IISProp == null)
                    {
                        newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Error, strPath, "Not found", ""));
                        continue;
                    }

                    AuthFlags authFlags = (AuthFlags)IISProp.GetIntValue();
                    // Bit 1 of the metabase AuthFlags value is anonymous authentication. Either
                    // outcome is reported as Good, and the user name is shown only when it is
                    // enabled and stored on the directory.
                    if ((1 & (int)authFlags) == 1)
                    {
                        IISProp = IISVDir.LookupProperty(Db, "AnonymousUserName", false);
                        newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Good, strPath, "Enabled", IISProp == null ? "" : IISProp.Value));
                    }
                    else
                    {
                        newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Good, strPath, "Disabled", ""));
                    }
                }
                // The title is set once all rows are added, because the test was created with an
                // empty title.
                newTest.Title = "EPConsole_RHC_IISStatus_AnnonAccess1_LT"; 
                AddTest(newTest);
            }
        }

        /// <summary>
        /// Adds one ChkVDirPaths test per site, comparing each default virtual directory's stored
        /// physical path with the expected path under the install folder.
        /// </summary>
        private void ChkVDirPaths()
        {
            if (SEPMSites == null || SEPMSites.Count <= 0)
            {
                return;
            }

            foreach (Int64 rowId in SEPMSites)
            {
                Tables.IISDir IISDir = Tables.IISDir.LookupByRowId(Db, rowId);
                RptTestMultipleCol newTest = new RptTestMultipleCol("ChkVDirPaths",
                                                               "",
                                                               new List<TestColHeader> {
                                                               new TestColHeader("Location_LT", 0),
                                                               new TestColHeader("Status_LT", 0),
                                                               new TestColHeader("Expected_LT", 0) });

                // The install folder is looked up once per site, and the same value is used for
                // every directory.
                string sepmPath = FsRegMap.GetPath(Db, "EPConsole.Folder.TargetDir");


                foreach (EPConsoleVDir VDir in EPConsoleVDirs.DefaultVDirs)
                {
                    // For example, a target dir "D:\P" and a VDir.Path of "x" give
                    // "D:\P\Inetpub\x".
                    string expPath = string.Format("{0}\\Inetpub\\{1}", sepmPath, VDir.Path);
                    string strPath;
                    if (VDir.Name.CompareTo("root") == 0)
                    {
                        strPath = string.Format("{0}/ROOT", IISDir.Path);
                    }
                    else
                    {
                        strPath = string.Format("{0}/ROOT/{1}", IISDir.Path, VDir.Name);
                    }

                    Tables.IISDir IISVDir = Tables.IISDir.LookupByPath(Db, strPath);

                    // In this row the first two columns hold "Not Found" and the metabase path, in
                    // that order.
                    if (IISVDir == null)
                    {
                        newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Good, "Not Found", strPath,expPath));
                        continue;
                    }

                    IISProperty IISProp = IISVDir.LookupProperty(Db, "Path", false);

                    if (IISProp == null)
                    {
                        newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Error, strPath, "Not found", expPath));
                        continue;
                    }

                    // Stored values end in semicolons, which are trimmed so that "D:\P\Inetpub\x;"
                    // matches the expected "D:\P\Inetpub\x".
                    string actPath = IISProp.Value.TrimEnd(';');
                    
                    // CompareTo is culture-aware and case-sensitive, so a stored path that differs
                    // only in letter case is labelled Incorrect_LT.
                    if (expPath.CompareTo(actPath) == 0)
                    {
                        newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Good, strPath, "Correct_LT", expPath));
                    }
                    else
                    {
                        newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Good,  strPath, "Incorrect_LT", expPath));
                    }
                }
                newTest.Title = "EPConsole_RHC_IISStatus_VDirPathTest1_LT"; 
                AddTest(newTest);
            }
        }

        /// <summary>
        /// Runs only when sites were found and the installed IIS is not one whose inetinfo.exe
        /// product version starts with "7.". It then adds one ChkScriptMap test per site, with a
        /// row per expected application script map.
        /// </summary>
        private void ChkScriptMaps()
        {
            if (SEPMSites == null || SEPMSites.Count <= 0)
            {
                return;
            }

            if (!IsIISThatChkWorksOn())
            {
                return;
            }

            List<EPConsoleVDirApp> vDirApps;
            SdSystem sys = DbVarClass<SdSystem>.Lookup(Db, App.Current.ExecutionDir);

            // The Windows2008 OS type uses its own list of expected script maps, and every other
            // OS type uses the default list.
            if (sys.OsType == SdOs.OsType.Windows2008) 
            {
                vDirApps = EPConsoleVDirApps.VDirApps2008;
            }
            else
            {
                vDirApps = EPConsoleVDirApps.VDirAppsDefault;
            }
            // The install path is put into each expected map through {0} in ScriptMap.
            string strFscanInstallPath = FsRegMap.GetPath(Db, "EPConsole.Folder.TargetDir");

            foreach (Int64 rowId in SEPMSites)
            {
                Tables.IISDir IISDir = Tables.IISDir.LookupByRowId(Db, rowId);
                RptTestMultipleCol newTest = new RptTestMultipleCol("ChkScriptMap",
                                                              "",
                                                              new List<TestColHeader> {
                                                              new TestColHeader("Location_LT", 0),
                                                              new TestColHeader("Status_LT", 0),
                                                              new TestColHeader("ScriptMap_LT", 0) });

                foreach (EPConsoleVDirApp VSApp in vDirApps)
                {
                    string strPath;
                    if (VSApp.VDirName.CompareTo("root") == 0)
                    {
                        strPath = string.Format("{0}/ROOT", IISDir.Path);
                    }
                    else
                    {
                        strPath = string.Format("{0}/ROOT/{1}", IISDir.Path, VSApp.VDirName);
                    }

                    string expMap;

                    // When sfnName is set, quotes next to commas are removed after formatting. For
                    // example, a formatted map of .x,"P\a.dll",5 becomes .x,P\a.dll,5.
                    if (!VSApp.sfnName)
                    {
                        expMap = string.Format(VSApp.ScriptMap, strFscanInstallPath);
                    }
                    else
                    {
                       expMap = string.Format(VSApp.ScriptMap, strFscanInstallPath);
                       expMap = expMap.Replace(",\"", ",");
                       expMap = expMap.Replace("\",", ",");
                    }       
                    
                    Tables.IISDir IISVDir = Tables.IISDir.LookupByPath(Db, strPath);
                    // This step has no null check or catch, so a directory or ScriptMaps property
                    // missing from the scan makes an exception leave this method and Run.
                    IISProperty IISProp = IISVDir.LookupProperty(Db, "ScriptMaps", false);

                    string[] scripts = IISProp.GetValues();

                    bool bFound = false;
                    // A row passes only when one stored entry equals the expected map exactly; the
                    // first match adds a Good row and stops the search.
                    foreach (string strScriptmap in scripts)
                    {
                        if (expMap.CompareTo(strScriptmap) == 0)
                        {
                            newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Good, strPath, "Correct_LT", expMap));
                            bFound = true;
                            break;
                        }                       
                    }
                    // When no entry matches, a single Error row shows the expected map.
                    if (!bFound)
                    {
                        newTest.AddTestRow(new TestRow(SdRptTbl.StatusType.Error, strPath, "Incorrect_LT", expMap));
                    }
                }
                newTest.Title = "EPConsole_RHC_IISStatus_ScriptMapsTest1_LT"; 
                AddTest(newTest);
            }
        }

        /// <summary>
        /// Finds the IIS install folder from the InstetStp InstallPath registry value, then finds
        /// inetinfo.exe in it, both through the WoW64 view.
        /// </summary>
        private bool IsIISThatChkWorksOn()
        {
            try
            {
                Alvovio.Diag.Os.DirectoryInfo IISDir 
                            = Alvovio.Diag.Os.DirectoryInfo.LookupFromRegistryValue(Db, @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\InetStp", 
                                                                                      "InstallPath",
                                                                                      SystemView.WoW64);
                Alvovio.Diag.Os.FileInfo IISExe = Alvovio.Diag.Os.FileInfo.LookupByName(Db, IISDir, "inetinfo.exe", SystemView.WoW64);
                
                // Only a product version beginning with "7." turns the check off. For example,
                // "7.5" returns false, while "6.0" or "10.0" returns true.
                if (IISExe.Version.ProductVersion.StartsWith("7."))
                {
                    return false;
                }
            }
            catch (Exception)
            {
            }
            // Any lookup failure is swallowed and the result is true, so the script-map check
            // still runs when the version cannot be read.
            return true;
        }
    }
}
