using System.Collections.Generic;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Setup up SEP WPP configuration.
    /// The output location is set to EPClient.LogDir when run.
    /// </summary>
    public class ScEnableSepWpp : WppDataCollector
    {
        /// <summary>
        /// This exposes the base session_id field, so it can be set from configuration.
        /// </summary>
        public string SessionID
        {
            get { return session_id; }
            set { session_id = value; }
        }

        public ScEnableSepWpp()
        {
            base_filename = "SEPAutoTraceSession_";
            max_size_mb = 55;
            providers = new List<ProviderSI>();
            // Provider GUIDs are copied from EPWppLogger so that both trace paths capture the same
            // set.
            AddSepProviders();
        }

        private void AddSepProviders()
        {
            // make sure we collect the same set of providers as EPWppLogger
            EPWppLogger _epw = new EPWppLogger();

            foreach (var p in _epw.ProviderList)
            {
                providers.Add(new ProviderSI(p.guid));
            }
        }

        public override Tables.SdCmdTbl.Status Run()
        {
            // This replaces the "SEPAutoTraceSession_" prefix set in the constructor with the log
            // directory. An empty or null directory fails the run.
            base_filename = EPClient.LogDir;
            if (string.IsNullOrEmpty(base_filename))
            { 
                return Tables.SdCmdTbl.Status.Failure;
            }
            return Tables.SdCmdTbl.Status.Success;
        }
    }
}
