using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A named value of a scan, kept as text with the type it was written as.
    /// </summary>
    public class SdVar : TableRow<SdVar, SdVarTbl>
    {
        [FieldProperty(typeof(SdVarTbl), SdVarTbl.Fields.Name)]
        public string Name { get; set; }

        [FieldProperty(typeof(SdVarTbl), SdVarTbl.Fields.Value)]
        public string Value { get; set; }

        [FieldProperty(typeof(SdVarTbl), SdVarTbl.Fields.VarTypeI, SdVarTbl.Fields.VarTypeStr)]
        public SdVarTbl.VarType VarType { get; set; }

        [FieldProperty(typeof(SdVarTbl), SdVarTbl.Fields.Source)]
        public string Source { get; set; }

        /// <summary>
        /// The value of the variable name written as varType, converted to T. As with DbVar.Get,
        /// a name that is not there gives the conversion of null.
        /// </summary>
        public static T Get<T>(Db db, string name, SdVarTbl.VarType varType)
        {
            Sql<SdVarTbl> sql = new Sql<SdVarTbl>(db);
            sql.AddField(SdVarTbl.Value);
            sql.Where.And(SdVarTbl.Name, SqlWhere.Operator.Equal, name);
            sql.Where.And(SdVarTbl.VarTypeI, SqlWhere.Operator.Equal, (int)varType);
            return sql.ExecuteScalar<T>();
        }
    }
}
