/*
 * Writes informational entries to the Windows Application event log under one fixed source name,
 * swallowing every error so logging never disturbs the caller. Create registers the source, and
 * both Write methods do nothing until it exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Alvovio.Diag.Framework
{
    public class EventLog
    {
        public enum EventId
        {
            Direct = 0,
            ScanRequest = 1,
            ScanStart = 2,
            ScanCompleted = 3,
            /// <summary>
            /// These aliases share the values of ScanStart and ScanCompleted, so they map to the
            /// same text.
            /// </summary>
            EventId_2 = ScanStart,
            EventId_3 = ScanCompleted
        }

        /// <summary>
        /// The list is indexed by EventId value, so its order must follow the enum from 0 to 3.
        /// </summary>
        static List<string> EventIdStr = new List<string>{
            "Direct",
            "Requesting a scan",
            "Starting a scan",
            "Scan completed"
        };

        const string Name = "Alvovio Help";
        const short CategoryId = 987;

        /// <summary>
        /// Creates the event log entry. Safe to call multiple times
        /// </summary>
        public static void Create()
        {
            try
            {
                // Creating a source typically needs administrator rights. A failure here is
                // ignored, and Write then stays silent.
                if (!System.Diagnostics.EventLog.SourceExists(Name))
                {
                    System.Diagnostics.EventLog.CreateEventSource(Name, "Application");
                }
            }
            catch (Exception)
            {
            }

        }

        public static void Write(EventId eventId)
        {
            try
            {
                if (System.Diagnostics.EventLog.SourceExists(Name))
                {
                    System.Diagnostics.EventLog.WriteEntry(Name, EventIdStr[(int)eventId], EventLogEntryType.Information, (int)eventId, CategoryId);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Write in a log file
        /// </summary>
        /// <param name="message"></param>
        public static void Write(string message)
        {
            try
            {
                if (System.Diagnostics.EventLog.SourceExists(Name))
                {
                    // Free-text entries use event id 0.
                    System.Diagnostics.EventLog.WriteEntry(Name, message, EventLogEntryType.Information, 0, CategoryId);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
