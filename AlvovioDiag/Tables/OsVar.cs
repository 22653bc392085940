using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A variable of the operating system, as read in one registry view.
    /// </summary>
    public class OsVar : TableRow<OsVar, OsVarTbl>
    {
        /// <summary>
        /// Stored as its number and its name; the name is what views filter on.
        /// </summary>
        [FieldProperty(typeof(OsVarTbl), OsVarTbl.Fields.TypeI, OsVarTbl.Fields.Type_LTHD)]
        public OsVarTbl.VarType VarType { get; set; }

        [FieldProperty(typeof(OsVarTbl), OsVarTbl.Fields.Name_LTH)]
        public string Name { get; set; }

        [FieldProperty(typeof(OsVarTbl), OsVarTbl.Fields.Value_LTH)]
        public string Value { get; set; }

        [FieldProperty(typeof(OsVarTbl), OsVarTbl.Fields.ViewI)]
        public SystemView SystemView { get; set; }
    }
}
