using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A product row, looked up by its short name. Name is the language key of the product's
    /// name.
    /// </summary>
    public class SdProd : TableRow<SdProd, SdProdTbl>
    {
        /// <summary>
        /// Short names of products that are looked up from other products and from the UI.
        /// </summary>
        public enum ProductShortName
        {
            EPClient,
            ep,
            SEP121,
            SEPServer,
            SepHidden,
            LPA,
            SSR,
            BESR,
            SMSMSE,
            MsftExchange,
            MsftPowerShell,
            Iis,
            Enforce,
            EDPA,
            Detection
        }

        [FieldProperty(typeof(SdProdTbl), SdProdTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SdProdTbl), SdProdTbl.Fields.ShortName)]
        public string ShortName { get; set; }

        [FieldProperty(typeof(SdProdTbl), SdProdTbl.Fields.IsoName)]
        public string Name { get; set; }

        [FieldProperty(typeof(SdProdTbl), SdProdTbl.Fields.Status)]
        public SdProdTbl.ProductStatus Status { get; set; }

        [FieldProperty(typeof(SdProdTbl), SdProdTbl.Fields.Version)]
        public string Version { get; set; }

        [FieldProperty(typeof(SdProdTbl), SdProdTbl.Fields.VarClassUID)]
        public long VarClassUID { get; set; }

        /// <summary>
        /// The first row with this short name, or null when the product has no row.
        /// </summary>
        public static SdProd Lookup(Db db, string shortName)
        {
            SqlWhere where = new SqlWhere();
            where.And(SdProdTbl.ShortName, SqlWhere.Operator.Equal, shortName);
            return Lookup(db, where, null);
        }

        public static SdProd Lookup(Db db, SdProdTbl.NameType name)
        {
            return Lookup(db, name.ToString());
        }

        /// <summary>
        /// NotInstalled for a product that has no row.
        /// </summary>
        public static SdProdTbl.ProductStatus GetStatus(Db db, string shortName)
        {
            SdProd prod = Lookup(db, shortName);
            return (prod == null) ? SdProdTbl.ProductStatus.NotInstalled : prod.Status;
        }

        public static bool IsInstalled(Db db, string shortName)
        {
            return GetStatus(db, shortName) == SdProdTbl.ProductStatus.Installed;
        }

        /// <summary>
        /// The version found, or an empty string for a product that has no row.
        /// </summary>
        public static string GetVersion(Db db, string shortName)
        {
            SdProd prod = Lookup(db, shortName);
            return (prod == null) ? string.Empty : prod.Version;
        }

        /// <summary>
        /// The language key of the product's name, or an empty string for a product that has no
        /// row.
        /// </summary>
        public static string GetName(Db db, string shortName)
        {
            SdProd prod = Lookup(db, shortName);
            return (prod == null) ? string.Empty : prod.Name;
        }
    }
}
