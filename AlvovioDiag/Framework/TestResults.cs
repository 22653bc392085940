using Alvovio.Diag.Framework.Grid;
using Alvovio.Diag.Tables;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Alvovio.Diag.Framework
{
  /// <summary>
  /// TestResult contains 'Details' links. When the user clicks on this link
  /// '_Tests' is rendered after the clicked 'Details' link item in sorted order.
  /// We have all the data prior to rendering. Put the data into '_Tests' as
  /// a multi-dimentional list.  ShGrid.Add has overloads to support adding lists.
  /// </summary>
  public class TestResults
  {
    /// <summary>
    /// Id for all the results of the gathered tests
    /// This value is xmlIgnored currently
    /// </summary>
    [XmlIgnore]
    public string Id { get; set; }

    /// <summary>
    /// Three columns in this order: expander, status and details text. The rows added in Add(List)
    /// must match that order.
    /// </summary>
    public ShGrid Grid { get; set; }

    /// <summary>
    /// This is the worst result in all tests
    /// </summary>    
    public SdRptTbl.StatusType Status { get; set; }

    //Sortable by key
    private SortedDictionary<SdRptTbl.StatusType, List<TestResult>> _Results =
      new SortedDictionary<SdRptTbl.StatusType, List<TestResult>>();

    #region Constructors
    /// <summary>
    /// Status keeps the enum's default value until a result is added or the id and status
    /// constructor is used.
    /// </summary>
    public TestResults()
    {
      Grid = new ShGrid();
      Grid.Headers.Add(new ExpanderHeader());
      Grid.Headers.Add(new StatusHeader());
      Grid.Headers.Add(new Header());
      Grid.ShowGridLines = false;
    }

    public TestResults(string id)
      : this()
    {
      Id = id;
    }

    public TestResults(string id, SdRptTbl.StatusType status)
      : this(id)
    {
      Status = status;
    }
    #endregion

    /// <summary>
    /// Adds a test and sorts the results into already prepared lists
    /// </summary>
    /// <param name="testResult"></param>
    public void Add(TestResult testResult)
    {
      // Results are grouped by status in a SortedDictionary, so the grid lists them in ascending
      // enum order, not the order they were added.
      if (!_Results.ContainsKey(testResult.Status))
        _Results.Add(testResult.Status, new List<TestResult>());

      // Results with the same status keep the order in which they were added.
      _Results[testResult.Status].Add(testResult);

      // Get the worst status
      Status = SdRptTbl.UpdateStatus(Status, testResult.Status);
    }

    /// <summary>
    /// This should be called last after all Add'd test results are added.
    /// </summary>
    public void FillGridWithResults()
    {
      // Calling this twice appends every row a second time, because rows are never cleared.
      foreach (var pairs in _Results)
      {
        Add(pairs.Value);
      }
    }

    private void Add(List<TestResult> list)
    {
      StatusRow row;
      // Create for each row
      foreach (var test in list)
      {
        row = new StatusRow(test.Status);

        // First column has no content initialy. Contains "+" when '_Tests' is present
        ExpanderCell expanderCell = new ExpanderCell();
        row.Cells.Add(expanderCell);
        // Second column is the health status
        row.Cells.Add(new StatusCell(test.Status));
        // Third column is the 'details' link.
        TextCell textCell = new TextCell(test.Result);
        // The details cell carries the nested test grid, which is shown after the row when it is
        // expanded.
        textCell.ShGrid = test.Tests;
        row.Cells.Add(textCell);

        // Turns on the expander
        if (test.Tests != null && test.Tests.AreTestsPresent)
          expanderCell.IsDisplayed = true;

        // Add the row
        Grid.Rows.Add(row);
      }
    }
  }
}
