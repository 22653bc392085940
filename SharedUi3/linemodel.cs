/*
 * Holds one label and value line of a report body as translatable strings, re-translates both on a
 * language change and writes them as "label: value" for the clipboard.
 */
using System.Text;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;

namespace Alvovio.Diag.Ui.Net3
{
    public class LineModel
    {
        public LtString Col0 { get; set; }
        public LtString Col1 { get; set; }

        public LineModel(string col0, string col1)
        {            
            Col0 = new LtString(col0);
            Col1 = new LtString(col1);
        }

        public void SetTranslation(string isoLang, DbLang dbLang)
        {
            Col0.SetTranslation(isoLang, dbLang);
            Col1.SetTranslation(isoLang, dbLang);
        }

        public void CopyToClipboard(StringBuilder clipBoardData)
        {
            clipBoardData.AppendLine(this.Col0.Text + ": " + this.Col1.Text);
        }
    }
}
