/*
 * Serves as the top node of a script and holds the shared state that commands reach through
 * GetScriptRoot. It owns separate node collections for collectors, data formatters, reporters,
 * add-report entries and test-section reporters, each parented to this root. It also holds a
 * resource dictionary, the dictionary of named script items and the data-connect error flag.
 * Script.Run fills in ShortName, ForProduct and ScanGuid before it runs the collections in order.
 */
using System.Collections.Generic;
using Alvovio.Diag.Tables;
using Alvovio.Diag;

namespace Alvovio.Diag.Framework
{
	public class ScriptRoot : CmdNode
	{
		#region Constructors
		public ScriptRoot()
		{
            IsDcAutoError = false;
            ScanGuid = string.Empty;

            _Collectors		     = new NodeCollection<Collector>(this);
			_Reporters		     = new NodeCollection<Reporter>(this);
            _DataFormatters      = new NodeCollection<DataFormatter>(this);

            _AddReports          = new NodeCollection<AddReport>(this);
            _RptTestSectionReporters = new NodeCollection<Reporter>(this);

            _Resources = new Dictionary<string, object>();
        }
		#endregion

        public string ShortName { get; internal set; }

        public string ForProduct { get; internal set; }
        public string ScanGuid { get; set; }

        /// <summary>
        /// Once this is set, Script skips the data formatters and each reporter's Init returns
        /// Skipped.
        /// </summary>
        internal bool IsDcAutoError { get; set; }

        #region Resources
        Dictionary<string, object> _Resources;

		/// <summary>
		/// The setter ignores null, so Resources and GetResources never return null and always
		/// return the same dictionary.
		/// </summary>
		public Dictionary<string, object> Resources
        { 
            get { return _Resources; }
            set { if (value != null) _Resources = value; }
        }

        public Dictionary<string, object> GetResources()
        {
            return _Resources;
        }
		#endregion
		
		#region Collectors
		private NodeCollection<Collector> _Collectors;
		public NodeCollection<Collector> Collectors
		{
			get	{ return _Collectors; }
		}
		#endregion

        #region Add Reports
        // Script file loads >> AddReports << 
        private NodeCollection<AddReport> _AddReports;
        public NodeCollection<AddReport> AddReports
        {
            get { return _AddReports; }
        }
        #endregion

        #region Reporters
        // Script file loads AddReports loads Reporters global list << 
        // Script add-on loads AddReports loads Reporters
        private NodeCollection<Reporter> _RptTestSectionReporters;
        public NodeCollection<Reporter> RptTestSectionReporters
        {
            get { return _RptTestSectionReporters; }
        }

        // Done during Execute (without add-ons, the global list)
        private NodeCollection<Reporter> _Reporters;
        public NodeCollection<Reporter> Reporters
        {
            get { return _Reporters; }
        }
        #endregion

        #region Formatters
        private NodeCollection<DataFormatter> _DataFormatters;
        public NodeCollection<DataFormatter> DataFormatters
        {
            get { return _DataFormatters; }
        }
        #endregion

        // Script item xml object parsing
        private Dictionary<string, ScriptItem> _ScriptItemList = new Dictionary<string, ScriptItem>();

        /// <summary>
        /// Returns the live dictionary, not a copy: ScriptItem.Register adds to it and
        /// Reporter.Init scans it. Keys use the default comparer, so names are case-sensitive.
        /// </summary>
        public Dictionary<string, ScriptItem> GetScriptItemList()
        {
            return _ScriptItemList;
        }
    }
}
