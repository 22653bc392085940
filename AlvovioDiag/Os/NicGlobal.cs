using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    /// <summary>
    /// The computer's global IP settings, one row in NicGlobalTbl written by ScNics and shown by
    /// NicDoc.
    /// </summary>
    public class NicGlobal : TableRow<NicGlobal, NicGlobalTbl>
    {
        [FieldProperty(typeof(NicGlobalTbl), NicGlobalTbl.Fields.HostName_LTH)]
        public string HostName { get; set; }

        [FieldProperty(typeof(NicGlobalTbl), NicGlobalTbl.Fields.DomainName_LTH)]
        public string DomainName { get; set; }

        [FieldProperty(typeof(NicGlobalTbl), NicGlobalTbl.Fields.DhcpScopeName_LTH)]
        public string DhcpScopeName { get; set; }

        [FieldProperty(typeof(NicGlobalTbl), NicGlobalTbl.Fields.NodeType_LTH)]
        public string NodeType { get; set; }

        [FieldProperty(typeof(NicGlobalTbl), NicGlobalTbl.Fields.IsWinsProxy_LTH)]
        public bool IsWinsProxyEnabled { get; set; }

        /// <summary>
        /// "Yes" or "No", as ipconfig shows it.
        /// </summary>
        public string IsWinsProxyEnabledStr
        {
            get { return IsWinsProxyEnabled ? "Yes" : "No"; }
        }

        public NicGlobal()
        {
        }

        /// <summary>
        /// The stored row; null when ScNics has not written one.
        /// </summary>
        public static NicGlobal Lookup(Db db)
        {
            return Lookup(db, new SqlWhere(), null);
        }
    }
}
