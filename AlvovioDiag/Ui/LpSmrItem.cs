/*
 * Presents one stored LP scan file as a result item, reading its properties from the wrapped
 * SmrLpFile or from the base FileInfo, which SetFileInfo loads from the database by the file's id.
 * FillInfoList builds the detail view in two parts: status, file and reputation rows go into
 * FileInfoList, and per-test score rows go into FileScoreList. Each part runs only while its list
 * is still empty. The reputation record and the test list are each looked up once and then cached,
 * and Recommend is fixed from Status when the item is built.
 */
using System;
using System.Text;
using System.Collections.Generic;

using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui
{
  public class LpSmrItem : SmrItem
  {
    #region fields
    private const int Col0Size = 12;

    private const int TestCol0Size = 5;
    private const int TestCol1Size = (Col0Size + 28);
    private const int TestCol2Size = 15;

    private string _Info;
    private SmrLpFile _SmrLpFile = null;
    private List<Tables.SmrLpTest> _LpTestList = null;
    #endregion

    #region smr item properties
    public override bool CanLocate { get { return true; } }
    public override bool CanCopy { get { return CanLocate; } }
    public override long FileId { get { return FileInfo.UID; } }
    public override string FilePath { get { return FileInfo.NativePath; } }
    public override String MD5 { get { return FileInfo.MD5; } }
    public override string Name { get { return _SmrLpFile.FileName; } }
    public override string SHA256 { get { return FileInfo.SHA256; } }
    public int Score { get { return _SmrLpFile.Score; } }
    public override SmrLpFileTbl.StatusType Status {get {return _SmrLpFile.Status;}}
    public override string Type {get {return _SmrLpFile.FileType.ToString();}}
    #endregion

    #region constructors
    /// <summary>
    /// Recommend is set once here from Status. Submitted maps to Submit, and any status without a
    /// case falls back to Investigate.
    /// </summary>
    public LpSmrItem(SmrLpFile smrLpFile)
    {
      _SmrLpFile = smrLpFile;

      switch (Status)
      {
        case SmrLpFileTbl.StatusType.Infected: Recommend = RecommendType.Good; break;
        case SmrLpFileTbl.StatusType.Suspicious: Recommend = RecommendType.Remove; break;
        case SmrLpFileTbl.StatusType.Submitted: Recommend = RecommendType.Submit; break;
        default: Recommend = RecommendType.Investigate; break;
      }
    }

    public LpSmrItem(SmrLpFile smrLpFile, bool isSelected) : this(smrLpFile)
    {
      IsSelected = isSelected;
    }
    #endregion

    #region set file info
    /// <summary>
    /// Loads FileInfo from the database by the LP file's FileId. FileId, FilePath and both hashes
    /// above then read from it.
    /// </summary>
    protected override void SetFileInfo()
    {
      SetFileInfoFromDb(_SmrLpFile.FileId);
    }
    #endregion

    #region set reputation
    protected override void SetSmrRep()
    {
      SetSmrRep(FileInfo.UID);
    }
    #endregion

    #region FillInfoList
    public override void FillInfoList()
    {
      // Each list is filled only while it is empty, so calling FillInfoList again adds no
      // duplicate rows. DisplayTests has its own check because it fills FileScoreList.
      if (FileInfoList.Count == 0)
      {
        DisplayStatus();
        DisplayFileInfo();
        DisplayReputation();
      }

      if (FileScoreList.Count == 0)
      {
        DisplayTests();
      }
    }
    #endregion

    private string GetInfo()
    {
      if (String.IsNullOrEmpty(_Info))
      {
        var fileInfo = new StringBuilder();
        DisplaySideEffects(fileInfo);
        _Info = fileInfo.ToString();
      }

      return _Info;
    }

    #region DisplayReputation
    private void DisplayReputation()
    {
      // A valid signature skips the reputation lookup, so only this line and the closing separator
      // are added.
      if (FileInfo.SigStatus == SigStatusType.Signed)
      {
        AddToFileInfoList(new SmrItemInfo("Reputation", "File has a valid signature."));
      }
      else
      {
        // SmrRep may already be set by SetSmrRep, so it is looked up by UID only while still null.
        // A lookup that finds nothing leaves the "no information" row.
        if (SmrRep == null)
        {
          using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
          {
            SmrRep = SmrRep.Lookup(db, FileInfo.UID);
          }
        }

        if (SmrRep == null)
        {
          AddToFileInfoList(new SmrItemInfo("Reputation", "No reputation information found for the file."));
        }
        else
        {
          using (DbLang dbl = App.Current.Sdb.OpenDbLang(new ObjectName()))
          {
            AddToFileInfoList(new SmrItemInfo("Reputation", dbl.Text(Os.SmrLpTest.ConvertRepType(SmrRep.Rep), App.Current.Iso)));
            // Prevalence and first-seen rows are added only for reputations other than Good.
            if (SmrRep.Rep != SmrRepTbl.RepType.Good)
            {
              // This row passes appendOnEmpty true, so it stays in the list even when its
              // translated text is empty.
              AddToFileInfoList(new SmrItemInfo("Prevalence", dbl.Text(Os.SmrLpTest.ConvertPrevalenceType(SmrRep.Prevalence), App.Current.Iso), true));
            }
          }

          if (SmrRep.Rep != SmrRepTbl.RepType.Good)
          {
            AddToFileInfoList(new SmrItemInfo("First seen", SmrRep.FirstSeen.ToShortDateString()));
          }
        }
      }
      // An empty SmrItemInfo with AppendOnEmpty true acts as a separator after the reputation
      // block and is added on every path.
      AddToFileInfoList(new SmrItemInfo(true));
    }
    #endregion

    #region DisplayTests
    private void DisplayTests()
    {
      using (DbLang dbl = App.Current.Sdb.OpenDbLang(new ObjectName()))
      {
        // The test list is cached, so a later call reuses it and only translates the text again.
        if (_LpTestList == null)
        {
           _LpTestList = Tables.SmrLpTest.LookupList(dbl, FileInfo.UID);
        }

        // With no tests, nothing is added and FileScoreList stays empty, so the next FillInfoList
        // calls DisplayTests again.
        if (_LpTestList.Count > 0)
        {
          AddToFileInfoList(new SmrItemInfo("Total Score", _SmrLpFile.Score.ToString()));
          AddToFileInfoList(new SmrItemInfo(true));

          foreach (var lpTest in _LpTestList)
          {
            // Test and Result are stored as text keys and translated here. Value is passed through
            // untranslated as the row's Info.
            FileScoreList.Add(new SmrItemScoreInfo(lpTest.Score, dbl.Text(lpTest.Test), dbl.Text(lpTest.Result), lpTest.Value));
          }
        }
      }
    }
    #endregion

    #region DisplaySideEffects
    private void DisplaySideEffects(StringBuilder fileInfo)
    {
    }
    #endregion

    private void DisplaySideEffect(StringBuilder fileInfo, Framework.Win.SMR.SmrSideEffect smrSideEffect)
    {
      int sideEffectCol = Col0Size + 5;

      StringBuilder d = new StringBuilder();
      switch (smrSideEffect.Type)
      {
        case Framework.Win.SMR.SideEffectType.FileSystemBootRecord: d.Append("Boot Record"); break;
        case Framework.Win.SMR.SideEffectType.RegistryKey: d.Append("Registry Key"); break;
        case Framework.Win.SMR.SideEffectType.RegistryValue: d.Append("Registry Value"); break;
        default: d.Append(smrSideEffect.Type.ToString()); break;
      }

      for (int i = d.Length; i < sideEffectCol; i++)
      {
        d.Append(" ");
      }
      d.Append(smrSideEffect.Target);

      fileInfo.AppendLine(d.ToString());
    }
  }
}
