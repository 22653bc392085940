using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A security advisory of a product: it applies to the versions from VersionFrom to
    /// VersionTo, both included, and puts the product in Status.
    /// </summary>
    public class SdSecurityAdvisory : TableRow<SdSecurityAdvisory, SdSecurityAdvisoryTbl>
    {
        [FieldProperty(typeof(SdSecurityAdvisoryTbl), SdSecurityAdvisoryTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SdSecurityAdvisoryTbl), SdSecurityAdvisoryTbl.Fields.ShortNameFK)]
        public string ShortName { get; set; }

        [FieldProperty(typeof(SdSecurityAdvisoryTbl), SdSecurityAdvisoryTbl.Fields.VersionFrom)]
        public string VersionFrom { get; set; }

        [FieldProperty(typeof(SdSecurityAdvisoryTbl), SdSecurityAdvisoryTbl.Fields.VersionTo)]
        public string VersionTo { get; set; }

        [FieldProperty(typeof(SdSecurityAdvisoryTbl), SdSecurityAdvisoryTbl.Fields.AdvisoryId)]
        public string AdvisoryId { get; set; }

        [FieldProperty(typeof(SdSecurityAdvisoryTbl), SdSecurityAdvisoryTbl.Fields.StatusI)]
        public SdProdTbl.ProductStatus Status { get; set; }

        [FieldProperty(typeof(SdSecurityAdvisoryTbl), SdSecurityAdvisoryTbl.Fields.Url)]
        public string AdvisoryUrl { get; set; }

        /// <summary>
        /// Number of the advisory's KB entry in a report: its row number.
        /// </summary>
        public int AdvisoryGuid
        {
            get { return (int)RowId; }
        }

        public SdSecurityAdvisory()
        {
        }

        public SdSecurityAdvisory(string shortName, string versionFrom, string versionTo, string advisoryId,
            SdProdTbl.ProductStatus status, string advisoryUrl)
        {
            ShortName = shortName;
            VersionFrom = versionFrom;
            VersionTo = versionTo;
            AdvisoryId = advisoryId;
            Status = status;
            AdvisoryUrl = advisoryUrl;
        }

        /// <summary>
        /// True when version lies between VersionFrom and VersionTo, both included. An empty or
        /// unreadable version is not in the range.
        /// </summary>
        public bool AppliesToVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
                return false;
            try
            {
                SdVersion found = new SdVersion(SdVersion.Type.Dotted, version);
                return found >= new SdVersion(SdVersion.Type.Dotted, VersionFrom)
                    && found <= new SdVersion(SdVersion.Type.Dotted, VersionTo);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Every advisory written for the product, in the order they were written.
        /// </summary>
        public static ICollection<SdSecurityAdvisory> Lookup(Db db, string shortName)
        {
            SqlWhere where = new SqlWhere();
            where.And(SdSecurityAdvisoryTbl.ShortNameFK, SqlWhere.Operator.Equal, shortName);
            return LookupList(db, where);
        }
    }
}
