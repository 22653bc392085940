/*
 * Two reporters that add diagnostic tests and status pings, plus a small container class. RptDefs
 * first points each product in DefProductList at its definition directories, then reads the
 * definition record for DefType. It then compares each product's usage and registry directories
 * with the current one, looks for duplicate usage rows and checks the current directory for
 * corrupt or missing files. It sets its title status from Status last. RHC_LatestVersion grades
 * the installed version against the listed product versions, adds tests for the listed versions up
 * to a chosen "latest" one, and attaches the KB lists from RptKbListByVersion whose version is not
 * above it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Checks the definition directories for the products in DefProductList. Run must be called
    /// before Title gives anything other than the Unknown status.
    /// </summary>
    public class RptDefs : ParameterizedReporter
    {
        /// <summary>
        /// Title status derived from the reporter's overall Status once Run has finished; Unknown
        /// is member 0, so it is also the value before Run.
        /// </summary>
        enum DefinitionStatus
        {
            Unknown,
            Corrupt,
            NotCorrupt
        }

        /// <summary>
        /// Definition record read in Run; every Chk method except the usage comparisons depends on
        /// it, so it must be set before they run.
        /// </summary>
        Os.SyvenorDef _Def;
        DefinitionStatus _def_status;

        public SyvenorDefTbl.Type DefType { get; set; }
        public List<DefProduct> DefProductList { get; set; }

        public RptDefs()
        {
            DefProductList = new List<DefProduct>();
            base.SetCategory = SdProdScanTbl.CategoryType.Config;
        }

        protected override string ReportName
        {
            get { return "RptDefs"; }
        }

        public override string Title
        {
            get { return BuildLT(_def_status.ToString(), DefType.ToLTString()); }
        }

        public override string Overview
        {
            get { return BuildPluginLT("Overview", DefType.ToLTString()); }
        }

        public override SdCmdTbl.Status Run()
        {
            foreach (var prod in this.DefProductList)
            {
                try
                {
                    // Each product resolves its own registry and usage directories here. A failure
                    // adds one Talk test per failing product, all with the same id, and the loop
                    // carries on with the next product.
                    prod.SetDirs(Db, DefType);
                }
                catch (Exception)
                {
                    this.AddTest(new RptTestSingleCol("SyvenorDef",
                        SdRptTbl.StatusType.Talk, "Definition data not found"));
                }
            }

            // Read after the product loop and before any check, because ChkUsingLatestDefs,
            // ChkCorruptFiles and ChkMissingFiles all look up the current directory through _Def.
            _Def = new Os.SyvenorDef();
            _Def.Read(Db, DefType);

            ChkUsingLatestDefs();
            ChkDupProductsInUsage();
            ChkUsageRegistryMatch();

            ChkCorruptFiles();
            ChkMissingFiles();
            // Runs after every check so it reads Status once all their tests have been added.
            SetTitle();

            return SdCmdTbl.Status.Complete;
        }

        private void SetTitle()
        {
            // Only Critical and Normal map to a definite result; any other status, Warning or Talk
            // for example, gives Unknown.
            switch (this.Status)
            {
                case SdRptTbl.StatusType.Critical:
                    _def_status = DefinitionStatus.Corrupt;
                    break;
                case SdRptTbl.StatusType.Normal:
                    _def_status = DefinitionStatus.NotCorrupt;
                    break;
                default:
                    _def_status = DefinitionStatus.Unknown;
                    break;
            }
        }

        /// <summary>
        /// Splits products into those whose usage and registry directories agree and equal the
        /// current directory, and all the rest. It does nothing if there is no current directory or
        /// it is not present on disk.
        /// </summary>
        private void ChkUsingLatestDefs()
        {
            SyvenorDefDir curr = _Def.FindDefDir(SyvenorDefDirTbl.Type.Current, DefType);
            if (curr == null)
            {
                return;
            }

            if (FsObject.IsPresent(curr.Dir))
            {
                List<DefProduct> usingCur = new List<DefProduct>();
                List<DefProduct> notUsingCur = new List<DefProduct>();
                foreach (var prodinfo in DefProductList)
                {
                    // A product counts as using the current definitions only if its registry entry
                    // exists, registry and usage point to the same directory, and that directory's
                    // UID equals the current one. A missing registry entry or a registry/usage
                    // mismatch always lands in notUsingCur.
                    if (prodinfo.RegDefDir != null
                        && prodinfo.UsageDefDir.UID == prodinfo.RegDefDir.UID)
                    {
                        if (prodinfo.UsageDefDir.UID == curr.Dir.UID)
                        {
                            usingCur.Add(prodinfo);
                        }
                        else
                        {
                            notUsingCur.Add(prodinfo);
                        }
                    }
                    else
                    {
                        notUsingCur.Add(prodinfo);
                    }
                }

                // Both tests can be added in one run: with 3 products using current and 1 not, the
                // titles are SomeUsingLatest and SomeNotUsingLatest.
                if (usingCur.Count > 0)
                {
                    UsingCurDefResults(curr.Dir.Name, usingCur, notUsingCur);
                }
                if (notUsingCur.Count > 0)
                {
                    NotUsingCurDefResults(curr.Dir.Name, usingCur, notUsingCur);
                }
            }
        }

        private void UsingCurDefResults(string curDefName, 
            List<DefProduct> usingCur, List<DefProduct> notUsingCur)
        {
            // AllUsingLatest only when no product falls outside the current directory; otherwise
            // SomeUsingLatest.
            string title = BuildLT(notUsingCur.Count == 0 ? "AllUsingLatest" : "SomeUsingLatest", curDefName);
            RptTestMultipleCol test = new RptTestMultipleCol("UsingLatest", title, 
                new List<TestColHeader>() { new TestColHeader("DefProdCol_LT") });
            test.Status = SdRptTbl.StatusType.Normal;
            foreach (var p in usingCur)
            {
                test.Rows.Add(new TestRow(SdRptTbl.StatusType.Normal, p.Product));
            }
            AddTest(test);
        }

        private void NotUsingCurDefResults(string curDefName, 
            List<DefProduct> usingCur, List<DefProduct> notUsingCur)
        {
            // NoneUsingLatest when no product uses the current directory; otherwise
            // SomeNotUsingLatest. The test is Critical either way.
            string title = BuildLT(usingCur.Count == 0 ? "NoneUsingLatest" : "SomeNotUsingLatest", curDefName);
            RptTestMultipleCol test = new RptTestMultipleCol("NotUsingLatest", title,
                new List<TestColHeader>() 
                    { new TestColHeader("DefProdCol_LT"), new TestColHeader("DefContentCol_LT") });
            test.Status = SdRptTbl.StatusType.Critical;

            // Builds the ping detail alongside the rows, one comma-separated entry per product, so
            // the ping lists the same products as the table.
            StringBuilder ping = new StringBuilder();
            foreach (var prodinfo in notUsingCur)
            {
                string reg_def = "";
                if (prodinfo.RegDefDir != null)
                {
                    reg_def = prodinfo.RegDefDir.Name;
                    // A mismatch shows both names in the row and the ping; if registry and usage
                    // agree, the product is simply on an older directory and only that name is
                    // shown.
                    if (prodinfo.RegDefDir.UID != prodinfo.UsageDefDir.UID)
                    {
                        reg_def = BuildLT("RegUsageMismatch", prodinfo.RegDefDir.Name, prodinfo.UsageDefDir.Name);
                        ping.AppendDelimited(string.Format("{0}[Reg:{1} Usage:{2}]",
                            prodinfo.Product, prodinfo.RegDefDir.Name, prodinfo.UsageDefDir.Name), ", ");
                    }
                    else
                    {
                        ping.AppendDelimited(string.Format("{0}[Reg/Usage:{1}]", 
                            prodinfo.Product, prodinfo.RegDefDir.Name), ", ");
                    }
                }
                else
                {
                    // Without a registry entry the ping entry carries no product name, only the
                    // fixed text.
                    reg_def = BuildLT("RegNotFound");
                    ping.AppendDelimited("No Registry def found", ", ");
                }

                test.Rows.Add(new TestRow(SdRptTbl.StatusType.Critical,
                                           prodinfo.Product,
                                           reg_def));
            }
            AddTest(test);
            TestStatus.SendPing(SdRptTbl.StatusType.Critical, test.Id, "Not using current def: " + curDefName, 
                ping.ToString());
        }

        /// <summary>
        /// Groups the usage table rows for the listed products and reports any product that appears
        /// more than once. Any exception, including one thrown by the query itself, is swallowed,
        /// so no DupProdInUsage test is added at all.
        /// </summary>
        private void ChkDupProductsInUsage()
        {
            string testId = "DupProdInUsage";
            try
            {
                // Column 0 of each result row is the count and column 1 the product, which
                // DupProdError reads by position.
                var results = Sql.ExecuteRows(Db, string.Format("select count(*), product_lth " +
                                                            "from " + SyvenorDefUsageTbl.ToString() + " where product_lth " +
                                                            "in ({0}) group by product_lth having count(*) > 1", GetProdInStr()), DbException.Throw.Exception);
                if (results.Rows.Count == 0)
                {
                    AddTest(new RptTestSingleCol(testId, SdRptTbl.StatusType.Normal, BuildLT("NoDupInUsage")));
                }
                else
                {
                    DupProdError(results, testId);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the SQL IN list by quoting each product and doubling embedded single quotes:
        /// products A and B'x give 'A','B''x'. A null product becomes an empty quoted string.
        /// </summary>
        private string GetProdInStr()
        {
            StringBuilder str = new StringBuilder();
            foreach (var prod in DefProductList)
            {
                str.AppendDelimited("'" + (prod.Product ?? string.Empty).Replace("'", "''") + "'", ",");
            }
            return str.ToString();
        }

        /// <summary>
        /// For each duplicated product, queries the name of the directory joined to its usage row
        /// and adds one Critical row.
        /// </summary>
        private void DupProdError(System.Data.DataTable rows, string testId)
        {
            RptTestMultipleCol test = new RptTestMultipleCol(testId,
                BuildLT("DupInUsage"), new List<TestColHeader>() { new TestColHeader("DefProdCol_LT"), new TestColHeader("DefContentCol_LT")});

            StringBuilder prod_names = new StringBuilder();

            Sql<SyvenorDefUsageTbl> sql;
            foreach (System.Data.DataRow row in rows.Rows)
            {
                sql = new Sql<SyvenorDefUsageTbl>(Db);
                sql.AddField(FsDirectories.Name_LTH);
                sql.Join(SqlInst.JoinType.Inner, FsDirectories.UID, SyvenorDefUsageTbl.DirUidFK);
                sql.Where.And<string>(SyvenorDefUsageTbl.Product_LTH, SqlWhere.Operator.Equal, row.ItemArray[1].ToString());
                // The product is added to the ping list before the lookup, so it is named in the
                // ping even when its row is dropped by the catch below.
                prod_names.AppendDelimited(row.ItemArray[1].ToString(), ",");
                try
                {
                    // ExecuteScalar returns a single value, so only one directory name is shown
                    // even though the product has several usage rows.
                    test.Rows.Add(new TestRow(SdRptTbl.StatusType.Critical, row.ItemArray[1],
                        sql.ExecuteScalar<string>()));
                }
                catch (Exception)
                {
                }
            }

            // The test and ping are added even if every row lookup failed, leaving a table with no
            // rows.
            AddTest(test);
            TestStatus.SendPing(SdRptTbl.StatusType.Critical, new ObjectName(this).ToString(),
                "Duplicate products in usage.dat", prod_names.ToString());
        }

        /// <summary>
        /// Sorts products by whether the registry directory exists and has the same UID as the
        /// usage directory; a null registry entry counts as no match.
        /// </summary>
        private void ChkUsageRegistryMatch()
        {
            List<DefProduct> match = new List<DefProduct>();
            List<DefProduct> noMatch = new List<DefProduct>();
            foreach (var prodinfo in DefProductList)
            {
                if (prodinfo.RegDefDir == null || prodinfo.RegDefDir.UID != prodinfo.UsageDefDir.UID)
                {
                    noMatch.Add(prodinfo);
                }
                else
                {
                    match.Add(prodinfo);
                }
            }

            if (match.Count > 0)
            {
                UsageRegistryMatch(match, noMatch);
            }
            if (noMatch.Count > 0)
            {
                UsageRegistryDoNotMatch(match, noMatch);
            }
        }

        private void UsageRegistryMatch(List<DefProduct> match, List<DefProduct> noMatch)
        {
            // AllRegUsageMatch only when every product matches; otherwise SomeRegUsageMatch.
            string title = BuildLT(noMatch.Count == 0 ? "AllRegUsageMatch" : "SomeRegUsageMatch");
            RptTestMultipleCol test = new RptTestMultipleCol("UsageRegistryMatch", title,
                new List<TestColHeader>() { new TestColHeader("DefProdCol_LT") });
            test.Status = SdRptTbl.StatusType.Normal;
            foreach (var p in match)
            {
                test.Rows.Add(new TestRow(SdRptTbl.StatusType.Normal, p.Product));
            }
            AddTest(test);
        }

        private void UsageRegistryDoNotMatch(List<DefProduct> match, List<DefProduct> noMatch)
        {
            // NoneRegUsageMatch when no product matches; otherwise SomeRegUsageNotMatch. The test
            // is Critical either way.
            string title = BuildLT(match.Count == 0 ? "NoneRegUsageMatch" : "SomeRegUsageNotMatch");
            RptTestMultipleCol test = new RptTestMultipleCol("UsageRegistryDoNotMatch", title,
                new List<TestColHeader>() { new TestColHeader("DefProdCol_LT"), 
                                            new TestColHeader("DefContentUsageCol_LT"),
                                            new TestColHeader("DefContentRegCol_LT")});
            test.Status = SdRptTbl.StatusType.Critical;

            StringBuilder ping = new StringBuilder();
            string usageInfo, regInfo;
            foreach (var prodinfo in noMatch)
            {
                usageInfo = string.Empty;
                regInfo = string.Empty;

                // Three cases, checked in order: no usage directory, no registry entry, or both
                // present with different UIDs. Only the last names the product in the ping.
                if (prodinfo.UsageDefDir == null)
                {
                    usageInfo = BuildLT("UsageDefDirNotFound");
                    ping.AppendDelimited("No usage definition directory found", ",");
                    regInfo = "Not found";
                }
                else if (prodinfo.RegDefDir == null)
                {
                    usageInfo = BuildLT("RegNotFound");
                    ping.AppendDelimited("No registry definition found", ",");
                    regInfo = prodinfo.UsageDefDir.Name;
                }
                else
                {
                    regInfo = prodinfo.UsageDefDir.Name;
                    ping.AppendDelimited(string.Format("{0}[Reg:{1} Usage:{2}]",
                            prodinfo.Product, prodinfo.RegDefDir.Name, regInfo), ",");
                    usageInfo = prodinfo.RegDefDir.Name;
                }

                // Row columns are product, then regInfo, then usageInfo, under the three headers
                // in the order they are declared above.
                test.Rows.Add(new TestRow(SdRptTbl.StatusType.Critical, prodinfo.Product, regInfo, usageInfo));
            }
            AddTest(test);
            TestStatus.SendPing(SdRptTbl.StatusType.Critical, new ObjectName(this).ToString(),
                "Registry and usage.dat do not match", ping.ToString());
        }

        /// <summary>
        /// Reports corrupt files in the current definition directory for the architecture of the
        /// catalog OS. If there is no current directory, a Talk test and ping are added instead. If
        /// it has no status record for that architecture, nothing is added.
        /// </summary>
        private void ChkCorruptFiles()
        {
            SyvenorDefDir curr = _Def.FindDefDir(SyvenorDefDirTbl.Type.Current, DefType);
            string testId = "CorruptFiles";
            if (curr == null)
            {
                AddTest(new RptTestSingleCol(testId, SdRptTbl.StatusType.Talk, BuildLT("NoStatusDefCorrupt")));
                TestStatus.SendPing(SdRptTbl.StatusType.Talk, new ObjectName(this).ToString(), 
                    "CurDefs not found", string.Empty);
            }
            else
            {
                // The status record is chosen per architecture, so the corrupt-file list is only
                // the one for the architecture found in the catalog.
                SyvenorDefDirStatus curr_status = curr.FindDefStatus(
                    Os.SyvenorDef.GetOsArchitecture(Db, _Def.CatalogOs));

                if (curr_status != null)
                {
                    if (curr_status.CorruptedFiles.Count == 0)
                    {
                        AddTest(new RptTestSingleCol(testId, SdRptTbl.StatusType.Normal, BuildLT("NoCorruptedFiles")));
                    }
                    else
                    {
                        // File names are joined with ", " and used both in the test text and as
                        // the ping detail.
                        string corrupted_files = SqlInst.Delimit(curr_status.CorruptedFiles, ", ");
                        AddTest(new RptTestSingleCol(testId, SdRptTbl.StatusType.Critical,
                            BuildLT("CorruptedFiles", curr.Dir.Name, corrupted_files)));
                        TestStatus.SendPing(SdRptTbl.StatusType.Critical, new ObjectName(this).ToString(), curr.Dir.Name + " is corrupt.",
                            corrupted_files);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as ChkCorruptFiles but over the MissingFiles list, with its own test id and
        /// texts.
        /// </summary>
        private void ChkMissingFiles()
        {
            SyvenorDefDir curr = _Def.FindDefDir(SyvenorDefDirTbl.Type.Current, DefType);
            string testId = "MissingFiles";
            if (curr == null)
            {
                AddTest(new RptTestSingleCol(testId, SdRptTbl.StatusType.Talk, BuildLT("NoStatusMissing")));
                TestStatus.SendPing(SdRptTbl.StatusType.Talk, new ObjectName(this).ToString(),
                    "CurDefs not found", string.Empty);
            }
            else
            {
                SyvenorDefDirStatus curr_status = curr.FindDefStatus(
                    Os.SyvenorDef.GetOsArchitecture(Db, _Def.CatalogOs));

                if (curr_status != null)
                {
                    if (curr_status.MissingFiles.Count == 0)
                    {
                        AddTest(new RptTestSingleCol(testId, SdRptTbl.StatusType.Normal, BuildLT("NoMissingFiles")));
                    }
                    else
                    {
                        string missing_files = SqlInst.Delimit(curr_status.MissingFiles, ", ");
                        AddTest(new RptTestSingleCol(testId, SdRptTbl.StatusType.Critical,
                            BuildLT("MissingFiles", curr.Dir.Name, missing_files)));
                        TestStatus.SendPing(SdRptTbl.StatusType.Critical, new ObjectName(this).ToString(), curr.Dir.Name + ": missing definition ",
                            missing_files);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Groups KB entries under one version string. The ContentProperty attribute makes element
    /// content in XAML markup fill RptKbList.
    /// </summary>
    [System.Windows.Markup.ContentProperty("RptKbList")]
    public class VersionKbList
    {
        public VersionKbList()
        {
            RptKbList = new List<RptKb>();
        }
        public List<RptKb> RptKbList { get; private set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// Grades the installed version of the product named by ShortName and lists the latest versions
    /// and the KB entries that apply to it.
    /// </summary>
    public class RHC_LatestVersion : ParameterizedReporter
    {
        /// <summary>
        /// The first five members take values 0 to 4 and are reached by casting the table's version
        /// status in Run, so the cast keeps their numbers. The values from 1000 up are set only by
        /// this class and stay clear of that range.
        /// </summary>
        enum VersionStatus
        {
            Current,
            Supported,
            EndOfLife,
            NotSupported,
            Unknown,
            NotTested = 1000,
            NotInstalled = 1001,
            Newer = 1002
        }

        /// <summary>
        /// Stays NotTested when the product lookup fails, which makes Title fall through to the
        /// generic text.
        /// </summary>
        VersionStatus _report_status = VersionStatus.NotTested;

        public RHC_LatestVersion()
        {
            base.SetCategory = SdProdScanTbl.CategoryType.Config;
            RptKbListByVersion = new List<VersionKbList>();
        }

        protected override string ReportName
        {
            get { return "RptLatestVersion"; }
        }

        protected string FullName { get; private set; }
        protected string InstalledName { get; private set; }

        public override string Overview
        {
            get { return BuildLT("Overview", FullName); }
        }

        public List<VersionKbList> RptKbListByVersion { get; private set; }

        public bool ReportUnrecognizedVersions { get; set; }

        public bool TreatNewerAsLatest { get; set; }

        /// <summary>
        /// Displays the supplied string representing latest version for the tests of versions
        /// that are above or equal to the installed version.
        /// </summary>
        public string DisplayLatestVersionAs { get; set; }

        public override string Title
        {
            get 
            {
                switch (_report_status)
                {
                    case VersionStatus.NotInstalled:
                        return BuildLT("Title_NotInstalled", FullName);
                    case VersionStatus.NotSupported:
                        return BuildLT("Title_NotSupported", InstalledName);
                    case VersionStatus.EndOfLife:
                        return BuildLT("Title_EndOfLife", InstalledName);
                    case VersionStatus.Supported:
                        return BuildLT("Title_Supported", InstalledName);
                    case VersionStatus.Current:
                        return BuildLT("Title_Current", InstalledName);
                    case VersionStatus.Newer:
                        // A newer-than-listed install reads as current only when
                        // TreatNewerAsLatest is set.
                        if(TreatNewerAsLatest)
                            return BuildLT("Title_Current", InstalledName);
                        return BuildLT("Title_Newer", InstalledName);
                    case VersionStatus.Unknown:
                        // An unrecognized version is shown as such only when
                        // ReportUnrecognizedVersions is set; otherwise it is presented as not the
                        // latest.
                        if(ReportUnrecognizedVersions)
                            return BuildLT("Title_Unknown", InstalledName);
                        return BuildLT("Title_NotLatest", InstalledName);
                    default:
                        return BuildLT("Title", FullName);
                }
            }
        }

        public override SdCmdTbl.Status Run()
        {
            // If the product is not found, no Version test is added, FullName stays unset and the
            // latest-version tests below are skipped.
            SdProd prod = SdProd.Lookup(Db, ShortName);
            if (prod != null)
            {
                FullName = prod.Name;

                if (prod.Status == SdProdTbl.ProductStatus.NotInstalled)
                {
                    AddTest(new RptTestSingleCol("Version", SdRptTbl.StatusType.OffonInfo,
                    BuildLT("NotInstalled", prod.Name)));
                    _report_status = VersionStatus.NotInstalled;
                }
                else
                {
                    bool is_newer = false;
                    // GetVersionStatus also sets InstalledName, which the BuildLT call on the next
                    // line reads, so it must run first.
                    SdProdVersionTbl.VersionStatus status = GetVersionStatus(prod.Version, out is_newer);
                    AddTest(new RptTestSingleCol("Version", Interpret(status, is_newer),
                        BuildLT("InstalledVersion", InstalledName, prod.Version)));
                    // is_newer wins over the returned status; that status is Unknown whenever
                    // is_newer is true, because an exact match clears it.
                    _report_status = is_newer ? VersionStatus.Newer : (VersionStatus)status;
                }
            }

            List<SdProdVersion> prodvers = new List<SdProdVersion>();
            prodvers.AddRange( SdProdVersion.Lookup(Db, ShortName) );
            // RemoveAll keeps only Current entries, so a list with no Current versions adds no
            // latest-version or KB tests.
            prodvers.RemoveAll((version) =>
            {
                return version.Status != SdProdVersionTbl.VersionStatus.Current; // Don't show retired or discontinued versions.
            });
            // These tests run only when the product lookup succeeded. prodvers is
            // filtered first, so only Current entries reach the latest-version and KB tests.
            if (prod != null)
                AddLatestVersionTests(prodvers, new SdVersion(SdVersion.Type.Advanced, prod.Version));
            return SdCmdTbl.Status.Complete;
        }

        /// <summary>
        /// Add tests for all versions that are equal to or above the latest installed version. 
        /// </summary>
        private void AddLatestVersionTests(ICollection<SdProdVersion> prodvers, 
            SdVersion installed_version)
        {
            // Selects one listed version as "latest" and adds a test for every listed version that
            // does not compare above it, plus the KB lists whose version does not compare above
            // it.
            if (prodvers.Count > 0)
            {
                SdVersion latest = new SdVersion(SdVersion.Type.Advanced,
                    GetBestLowestLatestVersion(prodvers, installed_version) ?? "0.0.0.0");

                int i = 0;

                foreach (SdProdVersion v in prodvers)
                {
                    if (latest.CompareTo(v.VersionString) != SdVersion.Result.Lower)
                    {
                        // Test ids run LatestVersion1, LatestVersion2 and so on in list order,
                        // counting only the versions that pass.
                        i++;
                        // When DisplayLatestVersionAs is set, it replaces the version string in
                        // every one of these tests.
                        string latest_version_string = !string.IsNullOrEmpty(DisplayLatestVersionAs) ?
                            DisplayLatestVersionAs : v.VersionString;

                        AddTest(new RptTestSingleCol("LatestVersion" + i, SdRptTbl.StatusType.OffonInfo, 
                            BuildLT("LatestVersion", v.Name, latest_version_string)));
                    }
                }

                // Tricky: Find all version kb's that are equal or above the installed version.
                foreach (VersionKbList ver in RptKbListByVersion)
                {
                    if (latest.CompareTo(ver.Version) != SdVersion.Result.Lower)
                    {
                        // KB entries are appended to the base RptKbList; matching groups are added
                        // in their order in RptKbListByVersion.
                        this.RptKbList.AddRange(ver.RptKbList);
                    }
                }
            }
        }

        #region Find Latest Versions

        /// <summary>
        /// Combines two candidates: the highest listed version at or below the installed one and
        /// the lowest listed version at or above it. If only one exists it is returned, and equal
        /// candidates return that value. Otherwise the one sharing the longer match with the
        /// installed version wins, and a tie goes to the one at or below. For installed 5.2 with
        /// 5.1 and 6.0 listed, the candidates are 5.1 and 6.0.
        /// </summary>
        private string GetBestLowestLatestVersion(ICollection<SdProdVersion> list,
            SdVersion installed_version)
        {
            string highest = GetCeilingVersion(list, installed_version);
            string lowest = GetFloorVersion(list, installed_version);

            if (highest == null)
            {
                return lowest;
            }
            if (lowest == null)
            {
                return highest;
            }
            if (highest.Equals(lowest))
            {
                return highest;
            }

            // Return the one with the greater version match to the subjective version.
            return installed_version.GetMatchLength(lowest) > installed_version.GetMatchLength(highest) ?
                lowest : highest;
        }

        /// <summary>
        /// Despite the name, keeps the highest listed version that the installed version does not
        /// compare Lower than, that is, at or below the installed version; null if there is none.
        /// </summary>
        private string GetCeilingVersion(ICollection<SdProdVersion> list,
            SdVersion installed_version)
        {
            SdProdVersion highest = null;
            foreach (SdProdVersion v in list)
            {
                if (installed_version.CompareTo(v.VersionString) != SdVersion.Result.Lower)
                {
                    // if highest has not been set or current is higher....
                    if ((highest == null) || (v.Version.CompareTo(highest.VersionString) == SdVersion.Result.Higher))
                    {
                        highest = v;
                    }
                }
            }
            if (highest != null)
            {
                return highest.VersionString;
            }
            return null;
        }

        /// <summary>
        /// Keeps the lowest listed version that the installed version does not compare Higher than,
        /// that is, at or above the installed version; null if there is none.
        /// </summary>
        private string GetFloorVersion(ICollection<SdProdVersion> list,
            SdVersion installed_version)
        {
            SdProdVersion lowest = null;
            foreach (SdProdVersion v in list)
            {
                if (installed_version.CompareTo(v.VersionString) != SdVersion.Result.Higher)
                {
                    // if lowest has not been set or current is lower....
                    if ((lowest == null) || (v.Version.CompareTo(lowest.VersionString) == SdVersion.Result.Lower))
                    {
                        lowest = v;
                    }
                }
            }
            if (lowest != null)
            {
                return lowest.VersionString;
            }
            return null;
        }

        #endregion

        #region Installed versions

        private SdProdVersionTbl.VersionStatus GetVersionStatus(string installed_version,
            out bool is_newer)
        {
            // Defaults to the product name and is replaced by the listed version's name only on an
            // exact match.
            InstalledName = FullName;
            // This starts true and is cleared as soon as any listed version compares Lower or
            // Same. It stays true only when the installed version is below by comparison with none
            // of them, including when the lookup returns nothing.
            is_newer = true;
            SdVersion vInstalled = new SdVersion(SdVersion.Type.Advanced, installed_version);
            // Reads the full list, not the Current-only list built in Run, so retired versions can
            // still match exactly and return their own status.
            foreach (var v in SdProdVersion.Lookup(Db, ShortName))
            {
                switch (vInstalled.CompareTo(v.VersionString))
                {
                    // The case comments describe the relation from the database side: Lower here
                    // means the installed version is below this listed one. The loop keeps going
                    // because a later entry may still match exactly.
                    case SdVersion.Result.Lower: // if current < database version...
                        is_newer = false;
                        break;
                    case SdVersion.Result.Same: // if current == database version...
                        is_newer = false;
                        InstalledName = v.Name;
                        return v.Status;
                    default:
                        break;
                }
            }
            // Reached when nothing matches exactly, whether or not is_newer is still true.
            return SdProdVersionTbl.VersionStatus.Unknown;
        }

        /// <summary>
        /// Maps the version status to a test severity. Current is Normal. Supported and Unknown are
        /// Warning unless the version is newer than every listed one and TreatNewerAsLatest is set.
        /// Every other status is Critical.
        /// </summary>
        private SdRptTbl.StatusType Interpret(SdProdVersionTbl.VersionStatus status,
            bool is_newer_than_latest)
        {
            switch (status)
            {
                case SdProdVersionTbl.VersionStatus.Current:
                    return SdRptTbl.StatusType.Normal;
                case SdProdVersionTbl.VersionStatus.Supported:
                case SdProdVersionTbl.VersionStatus.Unknown:
                    if (is_newer_than_latest && TreatNewerAsLatest)
                        return SdRptTbl.StatusType.Normal;
                    return SdRptTbl.StatusType.Warning;
                default:
                    return SdRptTbl.StatusType.Critical;
            }
        }

        #endregion
    }
}
