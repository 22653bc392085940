/*
 * Shows the OsVarTbl value of kind VarType whose name matches VarName exactly, read as a string;
 * any exception leaves the block empty.
 */
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    public class TextBlockOsVar : FTextBlock
    {
        #region Properties
        public string VarName { get; set; }
        public OsVarTbl.VarType VarType { get; set; }
        #endregion
        public override string GetText(Db db)
        {
            try
            {
                return OsVarTbl.Get<string>(db, VarType, VarName, OsVarTbl.MatchType.Exact);
            }
            catch (System.Exception)
            {
            }
            return string.Empty;
        }
    }
}
