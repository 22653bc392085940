using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
  /// <summary>
  /// Each title can represent a section of reporting results.
  /// If only one value exist then call it an advisory
  /// </summary>
  public class RptTitle
  {
    /// <summary>
    /// Status -1 in SetTitle matches any status.
    /// </summary>
    public SdRptTbl.StatusType Status { get; set; }
    public string Title { get; set; }

    public RptTitle()
    {

    }

    /// <summary>
    /// A title shown for a section when its status equals Status.
    /// </summary>
    public RptTitle(SdRptTbl.StatusType status, string title)
    {
      Status = status;
      Title = title;
    }
  }
}
