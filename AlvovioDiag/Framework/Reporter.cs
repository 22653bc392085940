/*
 * Provides the base for report commands that rate collected script data. OnExecute opens a
 * database, runs Init and then the inherited execution. Done maps the command outcome onto Status
 * and writes an Rpt row unless the reporter runs as a test section. Tests added with AddTest fold
 * their status into Status, and KB entries get URLs built from ShortName and RptSource. The
 * subclasses add KB lists, localized-text id building and fixed source and naming rules.
 */
using Alvovio.Diag.Tables;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;

namespace Alvovio.Diag.Framework
{
    public abstract class Reporter : ScriptCmd
    {
        /// <summary>
        /// Status starts at NoData so that Done can tell nothing rated the report and promote it to
        /// OK.
        /// </summary>
        public Reporter()
        {
            Status = SdRptTbl.StatusType.NoData; // inital error status 

            ScriptCmdType = ScriptType.Report;
        }

        /// <summary>
        /// If NameRequired is true and Name is empty, the command ends as BadXml without opening
        /// the database. Otherwise Db is open only inside the using block, so the work that needs
        /// it must happen there. When Init returns anything but Ok, the report is marked Skipped
        /// unless it has already run, and errors from that Done are discarded. Cancellation is
        /// rethrown so Script can stop; any other exception is swallowed and null is returned.
        /// </summary>
        public override object OnExecute()
        {
            if (NameRequired && string.IsNullOrEmpty(Name))
            {
                Done(SdCmdTbl.Status.BadXml);

                return null;
            }

            try
            {
                using (Db = App.Current.Sdb.OpenDb(new ObjectName()))
                {
                    if (Init() == SdCmdTbl.Status.Ok)
                    {
                        object returnValue = base.OnExecute();

                        // Report is created: send status ping
                        if (Status != SdRptTbl.StatusType.OK && Status != SdRptTbl.StatusType.NotAccessed && Status != SdRptTbl.StatusType.Exception)
                        {
                            // The ping is sent only for outcomes other than OK, NotAccessed and
                            // Exception, with DecoratedSource.Name passed as the report id.
                            RptStatus.SendPing(Status, ShortName, DecoratedSource.Name);
                        }

                        return returnValue;
                    }
                    else if (!HasRun)
                    {
                        try
                        {
                            Done(SdCmdTbl.Status.Skipped);
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Skipped maps to Skipped. Otherwise a Status still at NoData or NotAccessed becomes OK,
        /// while a warning or error set by tests is kept. An Exception status is logged instead of
        /// writing an Rpt row, and test-section runs write no row because the enclosing reporter
        /// adds them as tests.
        /// </summary>
        protected override void Done(SdCmdTbl.Status status)
        {
            if (status == SdCmdTbl.Status.Skipped)
            {
                Status = SdRptTbl.StatusType.Skipped;
            }
            else if (Status == SdRptTbl.StatusType.NoData ||
                Status == SdRptTbl.StatusType.NotAccessed)
            {
                Status = SdRptTbl.StatusType.OK;
            }

            if (Status == SdRptTbl.StatusType.Exception)
            {
                Log(new CmdLogEntry(new ObjectName(), SdCmdLogTbl.EntryType.Exception, DecoratedSource + ""));
            }
            else if (!_IsRptTextSection)
            {
                new Rpt().Write(Db, this);
            }

            base.Done(status);
        }

        #region RptSection Specific

        public string RptSource { get; set; }

        /// <summary>
        /// Runs every test-section reporter registered on the script root and adds each result to
        /// this report, merging its status. Duplicate-command checking is turned off for each of
        /// those reporters before it runs.
        /// </summary>
        public void AddAdditionalReports()
        {
            ScriptRoot scriptRoot = GetScriptRoot();

            foreach (Reporter reporter in scriptRoot.RptTestSectionReporters)
            {
                reporter.CheckForDuplicateCmd = false;
                RptTestSection rptTestSection = reporter.RunAsRptTestSection();
                UpdateStatus(rptTestSection.Status);
                AddTest(rptTestSection);
            }
        }

        #endregion

        #region Used for Rpt Tests

        private bool _IsRptTextSection = false;

        /// <summary>
        /// Sets the flag before running so that Done skips the Rpt write. It calls the inherited
        /// OnExecute directly, which bypasses this class's Name check, database opening and Init.
        /// </summary>
        public RptTestSection RunAsRptTestSection()
        {
            _IsRptTextSection = true;
            base.OnExecute();

            return new RptTestSection(this);
        }

        public abstract SdProdScanTbl.CategoryType Category { get; }
        public abstract string ShortName { get; }

        public abstract string Overview { get; }
        public abstract string Problem { get; }
        /// <summary>
        /// Returns the first entry whose Status equals the current Status, with the last Unknown
        /// entry seen before a match as the fallback. With entries Unknown:"General" and
        /// Warning:"Low disk", Status Warning gives "Low disk", Status OK gives "General", and an
        /// empty list gives null.
        /// </summary>
        public virtual string Title
        {
            get
            {
                string defaultValue = null;
                foreach (RptTitle rptTitle in _RptTitleList)
                {
                    if (rptTitle.Status == Status)
                        return rptTitle.Title;
                    else if (rptTitle.Status == SdRptTbl.StatusType.Unknown)
                        defaultValue = rptTitle.Title;
                }

                return defaultValue;
            }
        }

        public List<RptTitle> RptTitleList
        {
            get
            {
                return _RptTitleList;
            }
        }

        private List<RptTitle> _RptTitleList = new List<RptTitle>();

        public abstract List<RptKb> RptKbList { get; }

        public SdRptTbl.StatusType Status { get; set; }

        internal List<RptTest> RptTestList = new List<RptTest>();
        internal List<TestResults> RptTestResultsList = new List<TestResults>();

        /// <summary>
        /// The merge rule belongs to SdRptTbl.UpdateStatus; this method only stores its result.
        /// </summary>
        public void UpdateStatus(SdRptTbl.StatusType newStatus)
        {
            Status = SdRptTbl.UpdateStatus(Status, newStatus);
        }

        /// <summary>
        /// Promotes NoData to OK and leaves every other status as it is.
        /// </summary>
        public void UpdateStatus()
        {
            if (Status == SdRptTbl.StatusType.NoData)
            {
                Status = SdRptTbl.StatusType.OK;
            }
        }

        public void ReadKbXmlList(string resourceStreamName)
        {
            try
            {
                Assembly just = Assembly.GetExecutingAssembly();
                Stream file = just.GetManifestResourceStream(resourceStreamName);

                //Store the XML data in an XML Document
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                XmlNode docElement = doc.DocumentElement;
                XmlNodeList nodeList = docElement.SelectNodes("descendant::ST2_ReportKB");
                foreach (XmlNode xmlNode in nodeList)
                {
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Both overloads record the test and fold its status into Status at once, so the rating
        /// reflects every test added so far.
        /// </summary>
        public void AddTest(RptTest rptTest)
        {
            RptTestList.Add(rptTest);
            UpdateStatus(rptTest.Status);
        }

        public void AddTest(TestResults testResults)
        {
            RptTestResultsList.Add(testResults);
            UpdateStatus(testResults.Status);
        }
        #endregion 

        /// <summary>
        /// The source of info to report
        /// </summary>
        public ObjectName DecoratedSource
        {
            get
            {
                // When AddNameToSource is set, the reporter's Name is joined to the source:
                // Source.Name "Prod" with Name "Disk" gives ObjectName("Prod", "Disk"). Otherwise
                // Source is returned as is.
                return AddNameToSource ? new ObjectName(Source.Name, this.Name) : Source;
            }
        }

        /// <summary>
        /// The KB is bound to this reporter under ShortName, and CreateKbUrls fills in its Url
        /// later.
        /// </summary>
        protected RptKb NewKb(string title, int reportSubGuid, string purpose, string destUrl)
        {
            RptKb kb = new RptKb(title, new ObjectName(this, ShortName), reportSubGuid, purpose, destUrl);

            return kb;
        }

        /// <summary>
        /// When this is true, OnExecute rejects an empty Name.
        /// </summary>
        protected virtual bool NameRequired { get { return false; } }

        #region Scan Core Specifics

        /// <summary>
        /// InitReport runs first so that subclasses can set up before the check. If the script root
        /// carries a data-connect error, every flagged item adds a no-data test to this report, KB
        /// URLs are still built, and Skipped is returned. A missing node during the root lookup is
        /// ignored, and Ok is returned.
        /// </summary>
        private SdCmdTbl.Status Init()
        {
            // call the child who knows what this means
            InitReport();

            try
            {
                if (GetScriptRoot().IsDcAutoError)
                {
                    List<string> itemsInError = new List<string>();

                    foreach (var item in GetScriptRoot().GetScriptItemList())
                    {
                        if (item.Value.IsDcAutoError)
                        {
                            itemsInError.Add(item.Value.Name);
                            item.Value.AddNoDataTest(this);
                        }
                    }

                    CreateKbUrls();

                    return SdCmdTbl.Status.Skipped;
                }
            }
            catch (NodeNotFoundException)
            {
                // ignore
            }

            return SdCmdTbl.Status.Ok;
        }

        /// <summary>
        /// Over Ride to initialize report, mostly used for RptSection for set up.
        /// </summary>
        public virtual void InitReport() { }



        #endregion


        #region KBs
        public string GetShortNameFK()
        {
            return string.Empty;
        }

        /// <summary>
        /// Computes the KB id once, then gives each KB in RptKbList a Url built from that id and
        /// the KB's own ReportSubGuid.
        /// </summary>
        protected void CreateKbUrls()
        {
            string cedKbId = CreateKbId();
            foreach (RptKb kb in RptKbList)
            {
                kb.Url = CED.UrlForCedKb(cedKbId, kb.ReportSubGuid);
            }
        }

        /// <summary>
        /// The KB id is ShortName plus the last dot-separated part of RptSource. For example
        /// ShortName "Prod" and RptSource "a.b.Check" give "Prod.Check". A reporter whose script
        /// sets no RptSource uses its Source name. Split always returns at least one element, so
        /// the last index is valid.
        /// </summary>
        private string CreateKbId()
        {
            string name = string.Empty;
            string[] std = (RptSource ?? Source.Name).Split('.');
            name = std.Length != 0 ? std[std.Length - 1] : std[0];
            return ShortName + "." + name;
        }

        #endregion

        /// <summary>
        /// Passes the id and arguments straight to DbLang.BuildLT; ReporterEx hides this with a
        /// version that adds a prefix.
        /// </summary>
        protected static string BuildLT(string id, params object[] parameters)
        {
            return DbLang.BuildLT(id, parameters);
        }
    }

    public abstract class ReporterEx : Reporter
    {
        private List<RptKb> _kblist = new List<RptKb>();
        public override List<RptKb> RptKbList { get { return _kblist; } }

        protected void AddKb(string title, int reportSubGuid, string purpose, string destUrl)
        {
            _kblist.Add(NewKb(title, reportSubGuid, purpose, destUrl));
        }

        protected abstract string ReportName { get; }

        /// <summary>
        /// Prefixes the id with ReportName: ReportName "Disk" and sub_id "Free" give "Disk_Free".
        /// The call names Reporter explicitly because this method hides the static one, and an
        /// unqualified call would recurse.
        /// </summary>
        protected string BuildLT(string sub_id, params object[] parameters)
        {
            return Reporter.BuildLT(ReportName + "_" + sub_id, parameters);
        }
    }

    /// <summary>
    /// Used only when there is ONE generic report for each product.
    /// </summary>
    public abstract class GenericReporter : ReporterEx
    {
        protected sealed override bool AddNameToSource { get { return false; } }

        public override string ShortName { get { return ForProduct; } }

        /// <summary>
        /// Source is always rebuilt from ForProduct, and the internal setter discards any value, so
        /// assigning Source has no effect.
        /// </summary>
        public override ObjectName Source
        {
            get { return new ObjectName(this, ForProduct); }
            internal set { } // Source cannnot be changed
        }

        /// <summary>
        /// Hides ReporterEx.AddKb. A title or URL id that ends in _LT gets a product-specific text
        /// id in front: ForProduct "Prod" and title "Free_LT" give "|? Prod_Free_LT|Free_LT". The
        /// purpose text is passed on unchanged.
        /// </summary>
        protected void AddKb(string title, int reportSubGuid, string purpose, string destUrl_ltid)
        {
            if (title.EndsWith("_LT"))
            {
                title = "|? " + ForProduct + "_" + title + "|" + title;
            }

            if (destUrl_ltid.EndsWith("_LT"))
            {
                destUrl_ltid = "|? " + ForProduct + "_" + destUrl_ltid + "|" + destUrl_ltid;
            }

            base.AddKb(title, reportSubGuid, purpose, destUrl_ltid);
        }
    }
    
    // Can be subclassed by the script
    public abstract class ParameterizedReporter : ReporterEx
    {
        /// <summary>
        /// ReportName is read here, during construction, before the derived constructor body runs,
        /// so its override must not rely on fields set in that body. LTPrefix can be reassigned
        /// afterwards.
        /// </summary>
        public ParameterizedReporter() { LTPrefix = ReportName; }

        protected sealed override bool AddNameToSource { get { return true; } }

        protected sealed override bool NameRequired { get { return true; } }

        public string SetShortName { get; set; }
        public override string ShortName { get { return SetShortName; } }

        public string LTPrefix { get; set; }

        public SdProdScanTbl.CategoryType SetCategory { get; set; }

        public override SdProdScanTbl.CategoryType Category { get { return SetCategory; } }

        /// <summary>
        /// With LTPrefix "Disk", Overview is "Disk_Overview_LT" and Title is "Disk_Title_LT", so
        /// Title ignores RptTitleList.
        /// </summary>
        public override string Overview { get { return LTPrefix + "_Overview_LT"; } }

        public override string Title { get { return LTPrefix + "_Title_LT"; } }

        public override string Problem { get { return ""; } }

        /// <summary>
        /// BuildLT always uses ReportName, while this method follows the current LTPrefix.
        /// </summary>
        protected string BuildPluginLT(string sub_id, params object[] parameters)
        {
            return Reporter.BuildLT(LTPrefix + "_" + sub_id, parameters);
        }
    }
}
