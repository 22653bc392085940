using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A named value a product found, read back by its lookup name.
    /// </summary>
    public class SdProdVar : TableRow<SdProdVar, SdProdVarTbl>
    {
        [FieldProperty(typeof(SdProdVarTbl), SdProdVarTbl.Fields.ShortNameFK)]
        public string ShortName { get; set; }

        [FieldProperty(typeof(SdProdVarTbl), SdProdVarTbl.Fields.LookupName)]
        public string LookupName { get; set; }

        [FieldProperty(typeof(SdProdVarTbl), SdProdVarTbl.Fields.TypeI, SdProdVarTbl.Fields.Type_LTHD)]
        public SdProdVarTbl.ValueType Type { get; set; }

        [FieldProperty(typeof(SdProdVarTbl), SdProdVarTbl.Fields.Value)]
        public string Value { get; set; }

        public SdProdVar()
        {
        }

        public SdProdVar(string shortName, string lookupName, SdProdVarTbl.ValueType type, string value)
        {
            ShortName = shortName;
            LookupName = lookupName;
            Type = type;
            Value = value;
        }

        /// <summary>
        /// The value of lookupName as T. As with DbVar.Get, a name that is not there gives the
        /// conversion of null.
        /// </summary>
        public static T Get<T>(Db db, string lookupName)
        {
            return Get<T>(db, lookupName, null);
        }

        /// <summary>
        /// The same, limited to product shortName unless that is null. When the name was written
        /// more than once, the last value written is the one returned.
        /// </summary>
        public static T Get<T>(Db db, string lookupName, string shortName)
        {
            Sql<SdProdVarTbl> sql = new Sql<SdProdVarTbl>(db);
            sql.AddField(SdProdVarTbl.Value);
            sql.Where.And(SdProdVarTbl.LookupName, SqlWhere.Operator.Equal, lookupName);
            if (shortName != null)
                sql.Where.And(SdProdVarTbl.ShortNameFK, SqlWhere.Operator.Equal, shortName);
            sql.AddOrderBy(SdProdVarTbl.ToString() + ".rowid desc");
            return sql.ExecuteScalar<T>();
        }
    }
}
