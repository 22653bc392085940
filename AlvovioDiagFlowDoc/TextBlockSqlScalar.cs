/*
 * Shows the scalar result of the query in SqlStr, run on the block's own Db connection and read as
 * a string; a throwing query yields empty text.
 */
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    public class TextBlockSqlScalar : FTextBlock
    {
        #region Properties
        public string SqlStr { get; set; }
        #endregion
        #region TextBlock Overrides
        public override string GetText(Db db)
        {
            try
            {
                return Sql.ExecuteScalar<string>(db, SqlStr);
            }
            catch (System.Exception)
            {
            }
            return string.Empty;
        }
        #endregion
    }
}
