using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One pending rename, delete or reboot request, as ScPendingUpdates stores it.
    /// </summary>
    public class PendingUpdates : TableRow<PendingUpdates, PendingUpdatesTbl>
    {
        [FieldProperty(typeof(PendingUpdatesTbl), PendingUpdatesTbl.Fields.Source_LTH)]
        public string Source { get; set; }

        [FieldProperty(typeof(PendingUpdatesTbl), PendingUpdatesTbl.Fields.Destination_LTH)]
        public string Destination { get; set; }

        [FieldProperty(typeof(PendingUpdatesTbl), PendingUpdatesTbl.Fields.UpdateType_LTH)]
        public string UpdateType { get; set; }

        public PendingUpdates()
        {
        }

        public PendingUpdates(string source, string destination, string updateType)
        {
            Source = source;
            Destination = destination;
            UpdateType = updateType;
        }
    }
}
