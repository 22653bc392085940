using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.MovedToApp;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Alvovio.Diag.Framework
{
  /// <summary>
  /// The XmlInclude attributes let XmlSerializer write and read the single and multiple column
  /// tests held in RptTestList, which is typed as the base RptTest.
  /// </summary>
  [XmlInclude(typeof(RptTestSingleCol))]
  [XmlInclude(typeof(RptTestMultipleCol))]
  public class RptTestSection : RptTest
  {

    /// <summary>
    /// Kept as an LtString so Translate can swap in the translated text while the Title property
    /// still hands out a plain string.
    /// </summary>
    private LtString _Title;

    public List<RptTest> RptTestList { get; set; }
    // Links to Alvovio documents that are added during tests
    public virtual List<RptKb> RptKbList { get; set; }
    // Stores the titles for the statuses
    public virtual List<RptTitle> RptTitleList { get; set; }

    public string Title
    {
      get
      {
        if (_Title != null)
          return _Title.Text;
        // With no title set the getter returns an empty string, never null, and SetTitle relies on
        // that check.
        return string.Empty;
      }
      set
      {
        // Every set builds a new LtString, so a translation applied earlier is dropped and
        // Translate has to run again.
        _Title = new LtString(value);
      }
    }

    public RptTestSection()
    {
      // All three lists are created here so the XML serializer and the reporter constructor can
      // add to them straight away.
      RptTitleList = new List<RptTitle>();
      RptKbList = new List<RptKb>();
      RptTestList = new List<RptTest>();
    }

    public RptTestSection(Reporter reporter) : this()
    {
      Title = reporter.Title;
      Status = reporter.Status;

      // ToArray hands AddRange a snapshot, so later changes to the reporter's list do not reach
      // this section.
      RptKbList.AddRange(reporter.RptKbList.ToArray());

      // Take all report tests and put them here
      foreach (SdRptTbl.StatusType status in System.Enum.GetValues(typeof(SdRptTbl.StatusType)))
      {
        // Collect results and the status cast to -1 are never copied into the section. The loop
        // follows the enum's declared order, so tests end up grouped by status.
        if ((status != SdRptTbl.StatusType.Collect) && ((int)status != -1))
          AddTests(reporter, status);
      }

    }

    // look in the reporter for the given status type, add results if they exist
    private void AddTests(Reporter reporter, SdRptTbl.StatusType status)
    {
      try
      {
        // Any exception here is swallowed, for example when the reporter's test list is null, and
        // the section simply keeps fewer tests.
        RptTestList.AddRange(reporter.RptTestList.FindAll(p => p.Status.Equals(status)).ToArray());
      }
      catch (System.Exception)
      {
      }
    }

    /// <summary>
    /// Writes the tests to the section list
    /// </summary>
    public RptTestSection Tests()
    {
      // Testing done in overrided function
      DoTests();
      // Get the worst status
      UpdateStatus();
      // Returns this so a section can be built and returned in one expression.
      return this;
    }

    /// <summary>
    /// Overrided function that will do all the testing
    /// Controled by the base class
    /// </summary>
    protected virtual void DoTests() { }

    /// <summary>
    /// Keeps tabs on the worst status
    /// </summary>
    /// <param name="rptTest"></param>
    public void AddTest(RptTest rptTest)
    {
      // Adding through this method keeps Status at the worst status seen. Adding straight to
      // RptTestList does not update it.
      RptTestList.Add(rptTest);
      UpdateStatus(rptTest.Status);
    }

    /// <summary>
    /// Sets and keeps tabs on the worst status
    /// </summary>
    /// <param name="newStatus"></param>
    public void UpdateStatus(SdRptTbl.StatusType newStatus)
    {
      // SdRptTbl.UpdateStatus decides which of the two statuses is kept.
      Status = SdRptTbl.UpdateStatus(Status, newStatus);
    }

    /// <summary>
    /// Update the status if one of the interesting tests are found
    /// </summary>
    private void UpdateStatus()
    {      
      // A section that ran its tests but never got a status is reported as Found instead of
      // Undefined.
      if (Status == SdRptTbl.StatusType.Undefined)
        Status = SdRptTbl.StatusType.Found;
    }

    /// <summary>
    /// Translates the strings into the users.config language
    /// </summary>
    public override void Translate(DbLang dbLang, string isoLang)
    {
      // Header
      if (_Title != null)
        _Title.SetTranslation(isoLang, dbLang);

      // Tests
      foreach (RptTest testResult in RptTestList)
        testResult.Translate(dbLang, isoLang);

      // Any added KBs
      foreach (RptKb kb in RptKbList)
        kb.SetTranslation(App.Current.Iso, dbLang);
    }
    
    /// <summary>
    /// Only called for User Cmds
    /// Only used if Title = "" otherwise we keep the title set when this class is created
    /// Show the title that corrosponds with this section 
    /// </summary>
    public void SetTitle()
    {
      if (string.IsNullOrEmpty(Title))
      {
        foreach (var rptTitle in RptTitleList)
        {
          // The first entry whose status matches wins, and an entry with status -1 matches any
          // status, so list order matters.
          if (rptTitle.Status == Status || (int)rptTitle.Status == -1)
          {
            Title = rptTitle.Title;
            break;
          }
        }
      }
    }

    public override void CopyToClipboard(System.Text.StringBuilder clipboardData)
    {
      // The first line is the status name, a tab, then the title. Each article and test below it
      // starts with one extra tab.
      clipboardData.AppendLine(System.Enum.GetName(typeof(SdRptTbl.StatusType), Status) + "\tTitle: " + Title);
      if (RptKbList.Count > 0)
      {
        clipboardData.AppendLine("\tAlvovio articles:");
        foreach (var rptKb in RptKbList)
        {
          clipboardData.Append("\t");
          rptKb.CopyToClipboard(clipboardData, true);
        }
      }

      if (RptTestList.Count > 0)
      {
        foreach (var rptTest in RptTestList)
        {
          clipboardData.Append("\t");
          rptTest.CopyToClipboard(clipboardData);
        }
      }
    }
  }
}
