/*
 * A report row with one status and a list of translatable cell texts; each value passed to a
 * constructor or AddValues becomes an LtString, and Translate sets every stored text to the
 * requested language.
 */
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.MovedToApp;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework
{
  public class TestRow
  {
    public SdRptTbl.StatusType Status { get; set; }

    /// <summary>
    /// First column is just text (normaly details etc)
    /// </summary>
    public List<LtString> Values { get; set; }

    /// <summary>
    /// Instanced list only constructor
    /// </summary>
    public TestRow()
    {
      Status = SdRptTbl.StatusType.Undefined;
      // Every other constructor chains here, so Values always starts empty and AddValues can
      // append without a null check.
      Values = new List<LtString>();
    }

    public TestRow(SdRptTbl.StatusType status)
      : this()
    {
      Status = status;
    }        
    
    public TestRow(SdRptTbl.StatusType status, params string[] values)
      : this(status)
    {
      AddValues(values);
    }

    public TestRow(SdRptTbl.StatusType status, params object[] values)
      : this(status)
    {
      AddValues(values);
    }

    public void AddValues(params object[] values)
    {
      // Each value becomes text through ToString, so passing 5 and true stores "5" and "True"; a
      // null element throws here.
      foreach (var value in values)
        Values.Add(new LtString(value.ToString()));
    }

    public void AddValues(params string[] values)
    {
      foreach (var value in values)
        Values.Add(new LtString(value));
    }

    public void Translate(DbLang dbLang, string isoLang)
    {
      foreach (LtString value in Values)
        value.SetTranslation(isoLang, dbLang);
    }

  }
}
