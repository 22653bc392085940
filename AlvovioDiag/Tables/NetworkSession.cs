using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One session another computer holds on this computer, as ScSessions stores it.
    /// </summary>
    public class NetworkSession : TableRow<NetworkSession, NetworkSessionTbl>
    {
        [FieldProperty(typeof(NetworkSessionTbl), NetworkSessionTbl.Fields.Computer_LTH)]
        public string Computer { get; set; }

        [FieldProperty(typeof(NetworkSessionTbl), NetworkSessionTbl.Fields.User_LTH)]
        public string User { get; set; }

        [FieldProperty(typeof(NetworkSessionTbl), NetworkSessionTbl.Fields.Transport_LTH)]
        public string TransportType { get; set; }

        [FieldProperty(typeof(NetworkSessionTbl), NetworkSessionTbl.Fields.ClientType_LTH)]
        public string ClientType { get; set; }

        /// <summary>
        /// Files, devices and pipes the session has open; 0 unless set.
        /// </summary>
        [FieldProperty(typeof(NetworkSessionTbl), NetworkSessionTbl.Fields.Opens_LTH)]
        public int Opens { get; set; }

        [FieldProperty(typeof(NetworkSessionTbl), NetworkSessionTbl.Fields.ActiveSecs_LTH)]
        public int NumActiveSecs { get; set; }

        [FieldProperty(typeof(NetworkSessionTbl), NetworkSessionTbl.Fields.IdleSecs_LTH)]
        public int NumIdlSecs { get; set; }
    }
}
