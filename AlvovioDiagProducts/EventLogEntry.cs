using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// A collected event log entry, read back from EventLogTbl.
    /// </summary>
    public class EventLogEntry : TableRow<EventLogEntry, EventLogTbl>
    {
        [FieldProperty(typeof(EventLogTbl), EventLogTbl.Fields.Message_LTH)]
        public string Message { get; set; }

        [FieldProperty(typeof(EventLogTbl), EventLogTbl.Fields.Date_LTH)]
        public DateTime Date { get; set; }

        public EventLogEntry()
        {
        }
    }
}
