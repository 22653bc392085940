/*
 * Gives an inline the string value of the database variable named VarName; any exception from the
 * lookup yields the fixed text "Data not available" instead.
 */
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    public class InlineDbVar : FInline
    {
        #region Properties
        public string VarName { get; set; }
        #endregion
        #region Run Overrides
        public override string GetText(Db db)
        {
            try
            {
                return DbVar.Get<string>(db, VarName);
            }
            catch (System.Exception)
            {
            }
            return "Data not available";
        }
        #endregion
    }
}
