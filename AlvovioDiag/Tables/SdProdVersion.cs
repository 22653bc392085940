using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A version a product knows: the dotted version, the name it is shown under and its
    /// support status.
    /// </summary>
    public class SdProdVersion : TableRow<SdProdVersion, SdProdVersionTbl>
    {
        [FieldProperty(typeof(SdProdVersionTbl), SdProdVersionTbl.Fields.ShortNameFK)]
        public string ShortName { get; set; }

        [FieldProperty(typeof(SdProdVersionTbl), SdProdVersionTbl.Fields.Version)]
        public string VersionString { get; set; }

        [FieldProperty(typeof(SdProdVersionTbl), SdProdVersionTbl.Fields.Name)]
        public string Name { get; set; }

        [FieldProperty(typeof(SdProdVersionTbl), SdProdVersionTbl.Fields.StatusI, SdProdVersionTbl.Fields.Status_LT)]
        public SdProdVersionTbl.VersionStatus Status { get; set; }

        /// <summary>
        /// VersionString as a dotted version, for comparing with other versions.
        /// </summary>
        public SdVersion Version
        {
            get { return new SdVersion(SdVersion.Type.Dotted, VersionString); }
        }

        public SdProdVersion()
        {
        }

        public SdProdVersion(string shortName, string version, string name, SdProdVersionTbl.VersionStatus status)
        {
            ShortName = shortName;
            VersionString = version;
            Name = name;
            Status = status;
        }

        /// <summary>
        /// Every version known for the product, in the order they were written.
        /// </summary>
        public static ICollection<SdProdVersion> Lookup(Db db, string shortName)
        {
            SqlWhere where = new SqlWhere();
            where.And(SdProdVersionTbl.ShortNameFK, SqlWhere.Operator.Equal, shortName);
            return LookupList(db, where);
        }
    }
}
