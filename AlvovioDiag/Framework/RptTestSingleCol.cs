/*
 * A report test result with one translatable text column: the constructor wraps the text in an
 * LtString, Translate swaps it for the requested language, and CopyToClipboard writes the status
 * name and that text on one line.
 */
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.MovedToApp;
using System.Text;
using System.Xml.Serialization;

namespace Alvovio.Diag.Framework
{
  public class RptTestSingleCol : RptTest
  {
    /// <summary>
    /// First column
    /// </summary>
    public LtString Col1 { get; set; }

    public RptTestSingleCol() { }

    public RptTestSingleCol(string id, SdRptTbl.StatusType status, string col1)
      : base(id, status)
    {
      Col1 = new LtString(col1);
    }

    public override void Translate(DbLang dbLang, string isoLang)
    {
      // Col1 is set only by the three-argument constructor, so it must be filled in before
      // Translate or CopyToClipboard runs.
      Col1.SetTranslation(isoLang, dbLang);
    }

    public override void CopyToClipboard(StringBuilder clipboardData)
    {
      string line = string.Format("{0}    {1}", System.Enum.GetName(typeof(SdRptTbl.StatusType), Status), Col1.Text);
      clipboardData.AppendLine(line);
    }
  }
}
