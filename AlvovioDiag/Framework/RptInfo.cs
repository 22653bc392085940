/*
 * Carries the report summary saved for a reporter and the knowledge-base links listed in it.
 * RptInfo takes overview, problem and links from a Reporter, and RptKb holds one link whose title
 * and destination are translatable LtStrings and whose URL may be derived from a source name on
 * first read.
 */
namespace Alvovio.Diag.Framework {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Alvovio.Diag.Tables;
    using Alvovio.Diag.Framework.MovedToApp;

    public class RptInfo {

        public RptInfo() { }

        public RptInfo(Reporter reporter) {
            RptKbList = reporter.RptKbList;
            Overview = reporter.Overview;
            Problem = reporter.Problem;
            // A reporter never supplies a solution, so it starts empty and only the setter fills
            // it.
            Solution = string.Empty;
            // True when RptTestResultsList has entries, the same test Rpt.Write uses to write
            // RptTestResultsList instead of RptTestList.
            IsUsingTestResults = reporter.RptTestResultsList.Count != 0;
        }

        public string Overview { get; set; }
        public string Problem { get; set; }
        public string Solution { get; set; }
        public List<RptKb> RptKbList { get; set; }
        public bool IsUsingTestResults { get; set; }
    }

    public class RptKb {

        private LtString _Title;
        private string _url;
        private LtString _dest_url;

        public string Title {
            get {
                return _Title != null
                    ? _Title.Text
                    : string.Empty;
            }
            set {
                _Title = new LtString(value);
            }
        }

        public string Url {
            get { 
                // The URL is computed lazily: when no URL is set but Source is, the first read
                // builds it from the KB id of Source and ReportSubGuid and keeps it for later
                // reads.
                if (string.IsNullOrEmpty(_url) && (Source != null))
                    _url = CED.UrlForCedKb(CreateKbId(Source), ReportSubGuid); 
                return _url; 
            }
            set { 
                _url = value; 
            }
        }

        public string Purpose { get; set; }

        public ObjectName Source { get; set; }

        public int ReportSubGuid { get; set; }

        public string DestUrl {
            get {
                return LtString.GetText(_dest_url);
            }
            set {
                if (value != null) {
                    // A destination starting with TECH or DOC is treated as a document id and
                    // prefixed with the fixed documentation base; any other value is kept as
                    // given.
                    if (value.StartsWith("TECH") || value.StartsWith("DOC"))
                        value = "http://docs.vendor.example/docs/" + value;
                }
                _dest_url = (LtString)value;
            }
        }

        public bool IsDisplayed { get; set; }

        public RptKb() {
            IsDisplayed = true;
        }

        public RptKb(string title, string url, string destUrl)
            : this() {
            Title = title;
            Url = url;
            DestUrl = destUrl;
        }

        public RptKb(string title, string url, string destUrl, string isoLang, DbLang dbLang)
            : this(title, url, destUrl) {
            SetTranslation(isoLang, dbLang);
        }

        /// <summary>
        /// Builds the URL eagerly, so source must be non-null with a non-null Name.
        /// </summary>
        public RptKb(string title, ObjectName source, int reportSubGuid, string purpose, string destUrl) : this() {
            Title = title;
            Url = CED.UrlForCedKb(CreateKbId(source), reportSubGuid);
            Source = source;
            ReportSubGuid = reportSubGuid;
            Purpose = purpose;
            DestUrl = destUrl;
        }

        /// <summary>
        /// Takes the last two dot-separated parts of the name in reverse order, for example
        /// A.B.Check becomes Check.B; a name without a dot is returned whole.
        /// </summary>
        string CreateKbId(ObjectName source) {
            string[] parsed = source.Name.Split('.');
            return (parsed.Length < 2)
                ? source.Name
                : parsed[parsed.Length - 1] + "." + parsed[parsed.Length - 2];
        }

        /// <summary>
        /// Writes the title on one line and the destination on the next, with a tab before the
        /// destination when bSubSection is set.
        /// </summary>
        public void CopyToClipboard(StringBuilder clipBoardData, bool bSubSection = false) {
            clipBoardData.AppendLine(Title);
            if (bSubSection) { clipBoardData.Append("\t"); }
            clipBoardData.AppendLine(DestUrl);
        }

        public void SetTranslation(string isoLang, DbLang dbLang) {
            if(_Title != null) _Title.SetTranslation(isoLang, dbLang);
            if(_dest_url != null) _dest_url.SetTranslation(isoLang, dbLang);
        }
    }

}
