using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One TCP connection or listener, or one UDP listener, as NetConnections stores it in
    /// NetworkRowTbl.
    /// </summary>
    public class NetworkRow : TableRow<NetworkRow, NetworkRowTbl>
    {
        /// <summary>
        /// The MIB_TCP_STATE values; UDP rows use None.
        /// </summary>
        public enum NetworkState
        {
            None			= 0,
            Closed			= 1,
            Listening		= 2,
            SynSent			= 3,
            SynReceived		= 4,
            Established		= 5,
            FinWait1		= 6,
            FinWait2		= 7,
            CloseWait		= 8,
            Closing			= 9,
            LastAck			= 10,
            TimeWait		= 11,
            DeleteTcb		= 12
        };

        [FieldProperty(typeof(NetworkRowTbl), NetworkRowTbl.Fields.Protocol_LTH)]
        public string Protocol { get; set; }

        [FieldProperty(typeof(NetworkRowTbl), NetworkRowTbl.Fields.LocalAddress_LTH)]
        public string LocalAddress { get; set; }

        [FieldProperty(typeof(NetworkRowTbl), NetworkRowTbl.Fields.LocalPort_LTH)]
        public int LocalPort { get; set; }

        [FieldProperty(typeof(NetworkRowTbl), NetworkRowTbl.Fields.RemoteAddress_LTH)]
        public string RemoteAddress { get; set; }

        [FieldProperty(typeof(NetworkRowTbl), NetworkRowTbl.Fields.RemotePort_LTH)]
        public int RemotePort { get; set; }

        [FieldProperty(typeof(NetworkRowTbl), NetworkRowTbl.Fields.StateI, NetworkRowTbl.Fields.State_LTHD)]
        public NetworkState State { get; set; }

        [FieldProperty(typeof(NetworkRowTbl), NetworkRowTbl.Fields.ProcessId_LTH)]
        public int ProcessId { get; set; }
    }
}
