using System;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
    {
    /// <summary>
    /// Reads and stores the load-point report status as an integer variable in the database.
    /// </summary>
    public class LpaStatus
        {
        const string  LpaReport  = @"LpaReport";

        /// <summary>
        /// Purpose: Indicate the load point report status
        /// </summary>
        public enum StatusType  : int
            {
            NotRun,
            NeedReputation,
            Completed,
            STATUS_NONE     = NotRun,
            Missing         = NotRun,
            SummaryReady    = NeedReputation,
            DetectionsSent  = Completed,
            Complete        = Completed,
            }

        /// <summary>
        /// Current load ponit  report status
        /// </summary>
        public StatusType  Status
            {
            // Each read opens the database again; nothing is cached.
            get { return ReportStatus( LpaReport ); }
            }

        /// <summary>
        /// Save the load point report status
        /// </summary>
        public void Save( StatusType status )
            {
            ObjectName  fullPath  = new ObjectName();
            // A failed write is swallowed, so the stored status stays at its previous value.
            using( Db db = App.Current.Sdb.OpenDb( fullPath ) )
                {
                try
                    {
                    DbVar.Set< int >( db, LpaReport, (int) status, fullPath );
                    }
                catch( Exception )
                    {
                    }
                }
            }

        /// <summary>
        /// The <paramref name="osVarName"/> must be an "LpaReport", which indeicates the status of the
        /// Load Point Analyzer report.
        /// </summary>
        /// <param name="osVarName">Name of the OsVar name to look up. "LpaReport"</param>
        static internal StatusType ReportStatus( string osVarName )
            {
            using( Db db    = App.Current.Sdb.OpenDb( new ObjectName() ) )
                {
                try
                    {
                    // A missing variable or any read error falls through and gives NotRun.
                    return (StatusType) DbVar.Get< int >( db, osVarName );
                    }
                catch( Exception )
                    {
                    }
                }
            return StatusType.NotRun;
            }
        }
    }
