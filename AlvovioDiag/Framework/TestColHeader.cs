using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.MovedToApp;
namespace Alvovio.Diag.Framework
{
  /// <summary>
  /// A grid column heading with translatable text and a width.
  /// </summary>
  public class TestColHeader
  {
    public LtString Title { get; set; }

    public int Width { get; set; }

    /// <summary>
    /// Widths a column can be given by name; Default (0) lets the grid size the column.
    /// </summary>
    public enum ColWidth { Default = 0 }

    public TestColHeader() { }

    public TestColHeader(string title) : this(title, ColWidth.Default) { }

    public TestColHeader(string title, ColWidth width) : this(title, (int)width) { }

    public TestColHeader(string title, int width)
    {
      Title = new LtString(title);
      Width = width;
    }

    public void Translate(DbLang dbLang, string isoLang)
    {
      // Title is null after the parameterless constructor, so call this only when a title is
      // present.
      Title.SetTranslation(isoLang, dbLang);
    }
  }
}
