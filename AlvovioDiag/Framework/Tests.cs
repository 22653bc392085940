using Alvovio.Diag.Framework.Grid;

namespace Alvovio.Diag.Framework
{
  /// <summary>
  /// A grid of individual test rows shown under a TestResult. AreTestsPresent decides whether its
  /// expander is shown.
  /// </summary>
  public abstract class Tests : ShGrid
  {
    public bool AreTestsPresent 
    { 
      get 
      {
        // A null or empty row list counts as having no tests, so no expander is shown.
        if (Rows == null || Rows.Count == 0)
          return false;
        return true;
      } 
    }
  }

  public class TestsMultipleCol : Tests { }

  /// <summary>
  /// Displays a string list
  /// </summary>
  public class TestsSingleCol : Tests
  {
    public TestsSingleCol()
      : this(true) { }

    /// <summary>
    /// Constructor for a single column list, which is just text
    /// </summary>
    /// <param name="hasStatusColumn"></param>
    public TestsSingleCol(bool hasStatusColumn)
    {
      // The default constructor includes the Status column. The string list constructor leaves it
      // out, so each row has one text cell.
      if (hasStatusColumn)
        Headers.Add(new Header("Status"));
      Headers.Add(new Header("Tests"));
    }

    /// <summary>
    /// Constructor for a single column list
    /// </summary>
    /// <param name="tests"></param>
    public TestsSingleCol(params string[] tests)
      : this(false)
    {
      foreach (var test in tests)
      {
        Row row = new Row();
        row.Cells.Add(new TextCell(test));
        Rows.Add(row);
      }
    }

  }
}
