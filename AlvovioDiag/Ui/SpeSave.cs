/*
 * Stores the programs a scan reported into the database. Each program gets an SmrFile row holding
 * its status, disposition, reason and action, its hashes, version info and reputation, plus one
 * row per side effect linked by the file's RowId. The second Save overload runs the first and then
 * records the definition state as database variables over a separate connection.
 */
using System;
using System.Diagnostics;
using System.IO;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win.SMR;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui
{
  public class SpeSave 
  {
    #region constructors
    public SpeSave(){}
    #endregion

    #region Save
    /// <summary>
    /// Save UpdateProgramList information to the SymDiagDb
    /// </summary>
    /// <param name="smrProgramList">The UpdateProgramList List of files that are suspicious</param>
    public void Save(SmrProgramList smrProgramList)
    {
      ObjectName objectName = new ObjectName();
      using (Db primaryDb = App.Current.Sdb.OpenDb(objectName))
      {
        //start transaction for better performance
        Sql.TransactionBegin(primaryDb);
        SpeStatus speStatus = new SpeStatus();
        speStatus.Save(primaryDb, true);

        foreach (SmrProgram smrProgram in smrProgramList)
        {
          // Each program has its own try, so a failing program is skipped and the rest are still
          // saved.
          try 
          {
            SmrFile smrFile = new SmrFile();

            smrFile.SmrType = smrProgram.Type;
            smrFile.Name = Path.GetFileName(smrProgram.Target);
            smrFile.Status = SpeSmrItem.ConvertDisposition(smrProgram.Disposition);
            smrFile.SmrTarget = smrProgram.Target;
            smrFile.SmrDisposition = smrProgram.Disposition.ToString();
            smrFile.SmrReason = smrProgram.Reason.ToString();
            smrFile.SmrRecommendedAction = smrProgram.RecommendedAction.ToString();

            // Hashes and version info are filled before Write, so they are part of the stored row.
            SetHashAndRep(primaryDb, smrProgram, smrFile);            

            smrFile.Write(primaryDb);

            foreach (Framework.Win.SMR.SmrSideEffect sideEffect in smrProgram.GetSideEffects())
            {
              try 
              {
                // Each side effect carries smrFile.RowId, which is read after Write, and
                // SpeDbSmrItem.SideEffects selects rows by that key. A failing side effect is
                // skipped on its own.
                Tables.SmrSideEffect speSideEffect = new Tables.SmrSideEffect(smrFile.RowId, sideEffect.Target, sideEffect.Type.ToString());
                speSideEffect.Write(primaryDb);
              }
              catch (Exception){}
            }
          }
          catch (Exception ex)
          {
            ex.ToString();
          }
        }
        Sql.TransactionEnd(primaryDb);
      }
    }

    /// <summary>
    /// Saves the programs as above, and with them which definitions the scan used: their state
    /// (default, current or not current), build date and sequence number. The definitions are
    /// disposed.
    /// </summary>
    public void Save(SmrProgramList smrProgramList, Smr.DefStatusType defStatus, SmrDefinitions definitions)
    {
      Save(smrProgramList);
      ObjectName objectName = new ObjectName();
      // A using block on a null reference skips Dispose, so definitions may be null. In that case
      // only SpeDefStatus is written.
      using (definitions)
      using (Db primaryDb = App.Current.Sdb.OpenDb(objectName))
      {
        DbVar.Set<string>(primaryDb, "SpeDefStatus", defStatus.ToString(), objectName);
        if (definitions != null)
        {
          DbVar.Set<string>(primaryDb, "SpeDefBuildDate", definitions.BuildDate.ToShortDateString(), objectName);
          DbVar.Set<int>(primaryDb, "SpeDefSequenceNumber", definitions.SequenceNumber, objectName);
        }
      }
    }
    #endregion

    #region SetHashAndRep
    private void SetHashAndRep(Db db, SmrProgram smrProgram, SmrFile smrFile)
    {
      // Product update entries get no hashes, version info or reputation, and those columns stay
      // unset.
      if ((int)smrProgram.Type == (int)Smr.ProgramType.ProductUpdate)
      {
        return;
      }

      // If getting the file target or hashing throws, the rest is skipped, and the caller still
      // writes the row without those values.
      try
      {
        SmrFileTarget smrFileTarget = smrProgram.AsFileTarget();
        smrFile.SmrMD5 = SpeSmrItem.ConvertHash(HashAlgorithm.MD5, smrFileTarget);
        smrFile.SmrSHA256 = SpeSmrItem.ConvertHash(HashAlgorithm.SHA256, smrFileTarget);

        //set file version info
        try
        {
          // Version info has its own try, so a file without readable version data still gets its
          // hashes and reputation.
          FileVersionInfo FVI = FileVersionInfo.GetVersionInfo(smrFileTarget.FileSystemPath);
          smrFile.FileCompany = FVI.CompanyName;
          smrFile.FileProduct = FVI.ProductName;
          smrFile.FileVersion = FVI.FileVersion;
        }
        catch(Exception){}

        //write LP rep
        smrFileTarget.GetReputationInformation();
        // The reputation is stored against the MD5 computed above.
        SmrFileRep.WriteLpRep(db, smrFileTarget.GetReputationInformation(), smrFile.SmrMD5);
      }
      catch (Exception){}
    }
    #endregion
  }
}
