/*
 * Reads and stores whether the load-point report was saved, using the key SpeReport for both.
 */
using System;
using Alvovio.Diag.Framework;
namespace Alvovio.Diag.Os
{
    /// <summary>
    /// This class sets/gets if the report for LP is saved.
    /// </summary>
    /// <include file="_includes.xml" path="sys" />
    public class SpeStatus
    {
        const string SpeReport = "SpeReport";
        /// <summary>
        /// True when LpaStatus returns any non-default status for the key.
        /// </summary>
        public bool IsReportSaved
        {
            get
            {
                if (LpaStatus.ReportStatus(SpeReport) != default(LpaStatus.StatusType))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Any exception is discarded, so a failed save leaves no sign to the caller.
        /// </summary>
        public void Save(Db db, bool status)
        { 

            try
            {
                DbVar.Set<bool>(db, SpeReport, status, new ObjectName());
            }
            catch (Exception)
            {
               
            }

        }

    }
}
