using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One shared resource of this computer, as ScNetShares stores it.
    /// </summary>
    public class NetworkShare : TableRow<NetworkShare, NetworkShareTbl>
    {
        [FieldProperty(typeof(NetworkShareTbl), NetworkShareTbl.Fields.Name_LTH)]
        public string Name { get; set; }

        [FieldProperty(typeof(NetworkShareTbl), NetworkShareTbl.Fields.Type_LTHD)]
        public string TypeStr { get; set; }

        [FieldProperty(typeof(NetworkShareTbl), NetworkShareTbl.Fields.TypeI)]
        public int TypeI { get; set; }

        [FieldProperty(typeof(NetworkShareTbl), NetworkShareTbl.Fields.Remark_LTH)]
        public string Remark { get; set; }

        /// <summary>
        /// -1 means no limit.
        /// </summary>
        [FieldProperty(typeof(NetworkShareTbl), NetworkShareTbl.Fields.MaxConnections_LTH)]
        public int MaxConnections { get; set; }

        [FieldProperty(typeof(NetworkShareTbl), NetworkShareTbl.Fields.Connections_LTH)]
        public int Connections { get; set; }

        [FieldProperty(typeof(NetworkShareTbl), NetworkShareTbl.Fields.Path_LTH)]
        public string Path { get; set; }
    }
}
