/*
 * Shows the string value of the database variable named VarName; if the lookup throws, the block
 * shows "Data not available" instead.
 */
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    public class TextBlockDbVar : FTextBlock
    {
        #region Properties
        public string VarName { get; set; }
        #endregion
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
    }
}
