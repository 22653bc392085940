using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A collected feature of an installed Windows Installer product.
    /// </summary>
    public class MsiFeature : TableRow<MsiFeature, MsiFeatureTbl>
    {
        [FieldProperty(typeof(MsiFeatureTbl), MsiFeatureTbl.Fields.ProductGuid_LTH)]
        public string ProductGuid { get; set; }

        [FieldProperty(typeof(MsiFeatureTbl), MsiFeatureTbl.Fields.FeatureName_LTH)]
        public string FeatureName { get; set; }

        [FieldProperty(typeof(MsiFeatureTbl), MsiFeatureTbl.Fields.InstallStateI, MsiFeatureTbl.Fields.InstallState_LTHD)]
        public MsiFeatureInstallState InstallState { get; set; }

        public MsiFeature()
        {
        }

        /// <summary>
        /// The feature of this name, whatever its case. Like TableRow.Lookup it throws
        /// NullReferenceException when no product has the feature.
        /// </summary>
        public static MsiFeature Lookup(Db db, string featureName)
        {
            SqlWhere where = new SqlWhere();
            where.And(MsiFeatureTbl.FeatureName_LTH, SqlWhere.Operator.IsEqualNoCase, featureName);
            return Lookup(db, where);
        }
    }
}
