using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
  /// <summary>
  /// One line of a TestResults grid, with optional nested Tests behind its details link.
  /// </summary>
  public class TestResult
  {
    public SdRptTbl.StatusType Status { get; set; }
    public string Result { get; set; }

    /// <summary>
    /// All the tests that where done as records to support TestResults
    /// </summary>
    public Tests Tests { get; set; }

    public TestResult()
    {
      // Only the parameterless constructor sets Status to Undefined. Result and Tests stay null.
      Status = SdRptTbl.StatusType.Undefined;
    }

    public TestResult(SdRptTbl.StatusType status, string result)
    {
      Status = status;
      Result = result;
    }
  }
}
