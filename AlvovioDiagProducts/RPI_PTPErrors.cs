/*
 * Searches the stored Application event log for event ID 74 from the source "Alvovio AntiVirus",
 * newest first. It reports an Error for the first entry whose message contains "PTS" and one of
 * three code markers; otherwise it reports Ok. Run wraps the query in a database transaction and
 * writes the generated SELECT statement to the debug log.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class RPI_PTPErrors : Reporter
    {
        #region Part1
        public override string ShortName
        {
            get { return "EPClient"; }
        }

        public override SdProdScanTbl.CategoryType Category
        {
            get { return SdProdScanTbl.CategoryType.RegularlyHelpOutClient; }
        }

        public override string Overview
        {
            get { return "EPClient_RPI_PTPErrors_Overview_LT"; }
        }

        public override String Problem
        {
            get { return String.Empty; }
        }
        public override string Title
        {
            get
            {
                // The wording is the inverse of the feature-status report: the Error title carries
                // no "not" and the Ok title adds "not ". Any other status uses base.Title.
                switch (Status)
                {
                    case SdRptTbl.StatusType.Error:
                        return "| EPClient_RPI_PTPErrors_Title_LT| ";
                    case SdRptTbl.StatusType.Ok:
                        return "| EPClient_RPI_PTPErrors_Title_LT| not ";
                    default:
                        return base.Title;
                }
            }
        }

        public override List<RptKb> RptKbList
        {
            get
            {
                List<RptKb> result = new List<RptKb>();
                result.Add(NewKb("EPClient_RPI_PTPErrorsKBTitle_LT", 0, "",
                   "TECH106159"));
                return result;
            }
        }
        #endregion

        #region Part 2
        public override SdCmdTbl.Status Run()
        {
            Sql.TransactionBegin(Db);
            bool testResult = false;
            try
            {
                Sql select = new Sql(Db, EventLogTbl.ToString());
                select.Where.And(EventLogTbl.LogName_LTH, SqlWhere.Operator.Equal, "Application");
                select.Where.And(EventLogTbl.Source_LTH, SqlWhere.Operator.Equal, "Alvovio AntiVirus");
                select.Where.And(EventLogTbl.EventID_LTH, SqlWhere.Operator.Equal, 74);
                // Sorting by descending date means the break below reports the most recent
                // matching entry.
                select.OrderByList.Add("Date_LTH desc");
                DebugLog.Current.Write(DebugLog.EntryType.Log, select.StatementSelect);
                ICollection<EventLogEntry> events = EventLogEntry.LookupList(select);
                DebugLog.Current.Write(DebugLog.EntryType.Log, "Got the events");

                foreach (EventLogEntry entry in events)
                {
                    // Both Contains checks are case-sensitive, so "pts" in lower case does not
                    // match.
                    if (entry.Message.Contains("PTS") && CheckForErrorCode(entry.Message))
                    {
                        // The title is pipe-delimited: the text key, then the event date, then the
                        // full event message.
                        String title = "| EPClient_RPI_RPI_PTPErrorsTest1_LT|" +
                                       entry.Date.ToString() + "|" + entry.Message;
                        AddTest(new RptTestSingleCol("PTPErrors", SdRptTbl.StatusType.Error, title));
                        testResult = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            // An exception during the query leaves testResult false, so a failed search is
            // reported as Ok, the same as finding nothing.
            if (!testResult)
            {
                AddTest(new RptTestSingleCol("PTPErrors", SdRptTbl.StatusType.Ok, "EPClient_RPI_RPI_PTPErrorsTest2_LT"));
            }
                        
            Sql.TransactionEnd(Db);
            return SdCmdTbl.Status.Success;
        }

        /// <summary>
        /// The trailing colon makes each check exact: "code 11:" matches, while "code 90:" does not
        /// count as code 9 and "code 114:" does not count as code 14.
        /// </summary>
        private bool CheckForErrorCode(string message)
        {
            if (message.Contains("code 9:"))
            {
                return true;
            }
            else if (message.Contains("code 11:"))
            {
                return true;
            }
            else if (message.Contains("code 14:"))
            {
                return true;
            }
            return false;

        }
        #endregion
    }
}
