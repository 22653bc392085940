using System;
using System.Data;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// This parses status log lines into seven columns. Fields are split on both '|' and ',', so a
    /// comma inside any field moves every field after it one column to the right.
    /// </summary>
    class AgentStatusLogParser : SdLogParser
    {
        private const int FieldCount = 7;

        public AgentStatusLogParser(string logfile)
        {
            LogFileName = logfile;

            #region Parser definitions

            AddField(new SdLogField(typeof(DateTime),   "DateStamp"));      // 0
            AddField(new SdLogField(typeof(int),        "EventID" ));       // 1
            AddField(new SdLogField(typeof(string),     "Severity"));       // 2
            AddField(new SdLogField(typeof(string),     "Module"));         // 3
            AddField(new SdLogField(typeof(string),     "Category"));       // 4
            AddField(new SdLogField(typeof(string),     "Subcategory"));    // 5
            AddField(new SdLogField(typeof(string),     "Value"));          // 6

            #endregion Parser definitions

        }

        public override object[] ParseLine(string line)
        {
            // If the line has more than seven parts, logdata[7] throws. The empty catch then
            // returns the fields already filled and leaves the rest null.
            string[] log = line.Split(new char[] { '|', ',' });
            object[] logdata = new object[FieldCount];

            try
            {
                int j = 0;

                foreach (string s in log)
                {
                    switch (j)
                    {
                        // category and subcategory
                        case 4:
                        // The category and subcategory keep only the text after the last '.' or
                        // ':'. Split always returns at least one element, so the else branch never
                        // runs.
                        case 5:
                            {
                                // retrieves just the last part of the name
                                string[] eventtype = log[j].Split(new char[] { '.', ':' });
                                if( eventtype.Length > 0)
                                    logdata[j] = eventtype[eventtype.Length - 1];
                                else
                                    logdata[j] = null;
                            }
                            break;
                        case 6:
                            {
                                // When there is no colon, IndexOf returns -1 and Substring(0)
                                // keeps the whole value. Otherwise everything after the first
                                // colon is kept.
                                int colonIndex = log[j].IndexOf(':');
                                logdata[j] = log[j].Substring(colonIndex + 1);
                            }
                            break;
                        default:
                            // The date and event id fields are stored as raw strings, and any
                            // conversion to DateTime or int is left to the base parser.
                            logdata[j] = log[j];
                            break;
                    }

                    j++;
                }
            }
            catch(Exception)
            {}

            return logdata;
        }
    }

    // filtering conditions
    class AgentAuthenticationLC : SdLogCondition
    {
        /// <summary>
        /// Authentication passes unless the newest auth_failure is later than the newest
        /// connection_active. With no active record at all, serverstamp stays MinValue, so any
        /// failure counts as later.
        /// </summary>
        public override void Execute(DataTable dt)
        {
            // searches for the most recent active connection
            string serverName = "";
            DateTime serverstamp = System.DateTime.MinValue;

            string condition = "Category = 'connection_status' and Subcategory = 'connection_active'";
            DataRow[] recentActiveUpdate = dt.Select(condition, "DateStamp DESC");
            if (recentActiveUpdate.Length > 0)
            {
                serverName = (recentActiveUpdate[0]["Value"]).ToString();
                // This cast needs DateStamp to hold a DateTime. A raw string in that column would
                // throw InvalidCastException.
                serverstamp = (DateTime)recentActiveUpdate[0]["DateStamp"];
            }

            // next, look for any connection_failures
            condition = "Category = 'connection_status' and Subcategory = 'auth_failure'";
            DataRow[] eppNotResponding = dt.Select(condition, "DateStamp DESC");
            if (eppNotResponding.Length <= 0)
            {
                // no authentication failures were logged
                this.ResultCode = ResultCode.SubTestPassed;
                // With no active connection logged, the server name is empty but the check still
                // passes.
                this.ResultText = string.Format("Agent is authenticated with Endpoint server {0} ", serverName);
            }
            else
            {
                // if one or more connection failures exist, then we will compare to see which came before the last update request and which came after.
                DateTime timestamp = (DateTime)eppNotResponding[0]["DateStamp"];

                // Equal timestamps count as authenticated, because only a strictly later failure
                // fails the check.
                if (DateTime.Compare(timestamp, serverstamp) > 0)
                {
                    // involks that this incident with failure took place after the connection_active (both in date and in time)
                    this.ResultCode = ResultCode.SubTestFailed;
                    this.ResultText = this.ResultText = (string)eppNotResponding[0]["Value"];
                }
                else
                {
                    // this indicates that the connection failure took place before with the latest connection_active, thus we dispaly all is ok
                    this.ResultCode = ResultCode.SubTestPassed;
                    this.ResultText = this.ResultText = string.Format("Agent is authenticated with Endpoint server {0} ", serverName);
                }
            }
        }
    }

    // filtering conditions
    class AgentUpdateTimeoutLC : SdLogCondition
    {
        /// <summary>
        /// Apart from its name, this class runs the same auth_failure and connection_active
        /// comparison as AgentAuthenticationLC.
        /// </summary>
        public override void Execute(DataTable dt)
        {
            // searches for the most recent active connection
            string serverName = "";
            DateTime serverstamp = System.DateTime.MinValue;

            string condition = "Category = 'connection_status' and Subcategory = 'connection_active'";
            DataRow[] recentActiveUpdate = dt.Select(condition, "DateStamp DESC");
            if (recentActiveUpdate.Length > 0)
            {
                serverName = (recentActiveUpdate[0]["Value"]).ToString();
                serverstamp = (DateTime)recentActiveUpdate[0]["DateStamp"];
            }

            // next, look for any connection_failures
            condition = "Category = 'connection_status' and Subcategory = 'auth_failure'";
            DataRow[] eppNotResponding = dt.Select(condition, "DateStamp DESC");
            if (eppNotResponding.Length <= 0)
            {
                // no authentication failures were logged
                this.ResultCode = ResultCode.SubTestPassed;
                this.ResultText = string.Format("Agent is authenticated with Endpoint server {0} ", serverName);
            }
            else
            {
                // if one or more connection failures exist, then we will compare to see which came before the last update request and which came after.
                DateTime timestamp = (DateTime)eppNotResponding[0]["DateStamp"];

                // A failure that is strictly later than the last active connection fails the
                // check, and the failure's Value field is reported as the result text.
                if (DateTime.Compare(timestamp, serverstamp) > 0)
                {
                    // involks that this incident with failure took place after the connection_active (both in date and in time)
                    this.ResultCode = ResultCode.SubTestFailed;
                    this.ResultText = this.ResultText = (string)eppNotResponding[0]["Value"];
                }
                else
                {
                    // this indicates that the connection failure took place before with the latest connection_active, thus we dispaly all is ok
                    this.ResultCode = ResultCode.SubTestPassed;
                    this.ResultText = this.ResultText = string.Format("Agent is authenticated with Endpoint server {0} ", serverName);
                }
            }
        }

    }

    class AgentIncompatibleLC : SdLogCondition
    {
        /// <summary>
        /// Apart from its name, this class also runs the same auth_failure and connection_active
        /// comparison.
        /// </summary>
        public override void Execute(DataTable dt)
        {
            // searches for the most recent active connection
            string serverName = "";
            DateTime serverstamp = System.DateTime.MinValue;

            string condition = "Category = 'connection_status' and Subcategory = 'connection_active'";
            DataRow[] recentActiveUpdate = dt.Select(condition, "DateStamp DESC");
            if (recentActiveUpdate.Length > 0)
            {
                serverName = (recentActiveUpdate[0]["Value"]).ToString();
                serverstamp = (DateTime)recentActiveUpdate[0]["DateStamp"];
            }

            // next, look for any connection_failures
            condition = "Category = 'connection_status' and Subcategory = 'auth_failure'";
            DataRow[] eppNotResponding = dt.Select(condition, "DateStamp DESC");
            if (eppNotResponding.Length <= 0)
            {
                // no authentication failures were logged
                this.ResultCode = ResultCode.SubTestPassed;
                this.ResultText = string.Format("Agent is authenticated with Endpoint server {0} ", serverName);
            }
            else
            {
                // if one or more connection failures exist, then we will compare to see which came before the last update request and which came after.
                DateTime timestamp = (DateTime)eppNotResponding[0]["DateStamp"];

                // Equal timestamps pass. Only a failure that is strictly newer than the last
                // active connection fails.
                if (DateTime.Compare(timestamp, serverstamp) > 0)
                {
                    // invokes that this incident with failure took place after the connection_active (both in date and in time)
                    this.ResultCode = ResultCode.SubTestFailed;
                    this.ResultText = this.ResultText = (string)eppNotResponding[0]["Value"];
                }
                else
                {
                    // this indicates that the connection failure took place before with the latest connection_active, thus we dispaly all is ok
                    this.ResultCode = ResultCode.SubTestPassed;
                    this.ResultText = this.ResultText = string.Format("Agent is authenticated with Endpoint server {0} ", serverName);
                }
            }
        }
    }
}
