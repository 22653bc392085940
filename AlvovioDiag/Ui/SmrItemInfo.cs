/*
 * Plain data holders for the item detail views. SmrItemInfo is one field/value row,
 * SmrItemScoreInfo is one test's score row, and SmrCol is a sized text column. AppendOnEmpty marks
 * rows that are kept even when their text is empty.
 */
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui
{
  public class SmrCol
  {
    #region properties
    public int Size { get; set; }
    public string Text { get; set; }
    public bool AppendOnEmpty { get; set; }
    public bool AddNewLine { get; set; }
    #endregion

    #region constructors
    public SmrCol()
    {
      AppendOnEmpty = false; //don't show if text empty
      AddNewLine = false;
    }

    public SmrCol(string text) : this()
    {
      Text = text;
    }

    public SmrCol(int size, string text) : this(text)
    {
      Size = size;
    }

    /// <summary>
    /// Chains through (text, addNewLine) and (text) to the parameterless constructor, so the
    /// defaults are set first and each argument then overrides them.
    /// </summary>
    public SmrCol(int size, string text, bool addNewLine) : this(text, addNewLine)
    {
      Size = size;
    }

    public SmrCol(string text, bool addNewLine) : this(text)
    {
      AddNewLine = addNewLine;
    }
    #endregion
  }

  public class SmrItemInfo
  {
    #region properties
    public string Field { get; set; }
    public string Value { get; set; }
    public bool AppendOnEmpty { get; set; }
    #endregion

    #region constructors
    /// <summary>
    /// Field and Value start as empty strings, not null. SmrItemInfo(true) therefore makes an empty
    /// row that is still shown, which LpSmrItem uses as a separator.
    /// </summary>
    public SmrItemInfo()
    {
      AppendOnEmpty = false; //don't show if text empty
      Field = string.Empty;
      Value = string.Empty;
    }

    public SmrItemInfo(bool appendOnEmpty):this()
    {
      AppendOnEmpty = appendOnEmpty;
    }

    public SmrItemInfo(string field, string value):this()
    {
      Field = field;
      Value = value;
    }

    public SmrItemInfo(string field, string value, bool appendOnEmpty):this(field, value)
    {
      AppendOnEmpty = appendOnEmpty;
    }
    #endregion
  }

  public class SmrItemScoreInfo
  {
    #region properties
    public int Score { get; set; }
    public string Test { get; set; }
    public string Result { get; set; }
    public string Info { get; set; }
    #endregion

    #region constructors
    public SmrItemScoreInfo()
    {}

    public SmrItemScoreInfo(int score, string test, string result, string info)
    {
      Score = score;
      Test = test;
      Result = result;
      Info = info;
    }
    #endregion
  }
}
