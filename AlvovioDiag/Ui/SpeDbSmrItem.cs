/*
 * Presents one program saved by SpeSave as a result item. Every property is read from the stored
 * SmrFile row instead of from the file system. File info is rebuilt from the row's own path, hash
 * and version columns, and reputation is looked up by the stored MD5. Side effects are read from
 * their table by the row's id each time they are accessed.
 */
using System;
using System.IO;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win.SMR;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui
{
  public class SpeDbSmrItem : SmrItem
  {
    #region fields
    private const int Col0Size = 12;

    private string _Info;
    private SmrFile _SmrFile = null;
    private SmrRep _Rep = null;
    #endregion

    #region smr item properties
    public override bool CanLocate { get { return true; } }
    public override bool CanCopy { get { return CanLocate; } }
    public override long FileId { get { return _SmrFile.FileId; } }
    public override string FilePath { get { return _SmrFile.SmrTarget; } }
    public override String MD5 { get { return _SmrFile.SmrMD5; } }
    public override string Name { get { return _SmrFile.Name; } }
    public override string SHA256 { get { return _SmrFile.SmrSHA256; } }
    public override SmrLpFileTbl.StatusType Status { get { return _SmrFile.Status; } }
    public override string Type { get { return _SmrFile.SmrType.ToString(); } }
    /// <summary>
    /// The side effects SpeSave wrote for this program's row.
    /// </summary>
    public override System.Collections.Generic.IList<Tables.SmrSideEffect> SideEffects
    {
      get
      {
        using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
        {
          SqlWhere where = new SqlWhere();
          where.And(SmrSideEffectTbl.SmrFileIdFK, SqlWhere.Operator.Equal, _SmrFile.RowId);
          // Each read opens the database and queries again, and the rows are copied into a new
          // List.
          return new System.Collections.Generic.List<Tables.SmrSideEffect>(Tables.SmrSideEffect.LookupList(db, where));
        }
      }
    }
    public override RecommendType Recommend
    {
      get
      {
        switch (_SmrFile.Status)
        {
          case SmrLpFileTbl.StatusType.Infected: return RecommendType.Good;
          case SmrLpFileTbl.StatusType.Suspicious: return RecommendType.Remove;
          case SmrLpFileTbl.StatusType.Unverified: 
          default:  return RecommendType.Investigate;
        }
      }
      // Assignments are ignored, so Recommend always follows the stored status.
      set 
      {
        //do nothing - can't change this value 
      }
    }
    #endregion

    #region constructors
    public SpeDbSmrItem(SmrFile smrFile)
    {
      _SmrFile = smrFile;
    }
    #endregion

    #region FillInfoList
    /// <summary>
    /// Adds only status, file info and reputation rows. No score rows are added.
    /// </summary>
    public override void FillInfoList()
    {
      DisplayStatus();
      DisplayFileInfo();
      DisplayReputation();
    }

    #endregion

    #region set file info
    protected override void SetFileInfo()
    {
      var fileInfo = new Os.FileInfoTester();
      
      fileInfo.NativePathSet = _SmrFile.SmrTarget;
      fileInfo.SHA256Set = _SmrFile.SmrSHA256;
      fileInfo.MD5Set = _SmrFile.SmrMD5;
      fileInfo.VersionSet(_SmrFile.FileCompany, _SmrFile.FileProduct, _SmrFile.FileVersion);
      // No signature check runs for stored rows, so SigStatus is set to Unknown.
      fileInfo.SigStatusSet = Framework.SigStatusType.Unknown;

      FileInfo = fileInfo;
    }
    #endregion

    #region set reputation
    protected override void SetSmrRep()
    {
      using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
      {
        try
        {
          // SpeSave writes reputation against this same MD5. A failed lookup leaves SmrRep as it
          // was.
          SmrRep = SmrRep.Lookup(db, _SmrFile.SmrMD5);
        }
        catch (Exception)
        {
        }
      }
    }
    #endregion
  }
}
