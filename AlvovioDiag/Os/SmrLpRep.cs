/*
 * Asks a file reputation service about two sets of files and stores each answer through the file's
 * record. Collect opens one database. It first reads load-point files whose signature status is
 * not Valid, then process files whose signature status is Valid. It passes each table to GetRep,
 * with the progress bar sized to that table's row count. GetRep groups rows into batches, each
 * with its own SmrReputationQuery, and WriteRepData submits a batch, waits for it, and looks up
 * every entry by its SHA-256 bytes. The public count methods read SmrLpFileTbl by status and
 * source, which SmrLpTest sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.Win.SMR;
using System.Data;


namespace Alvovio.Diag.Os
{
    /// <summary>
    /// SmrLpReputation
    /// 
    /// This class perform various smr rep query
    /// </summary>
    /// <feature>SpeLoadPointAnalysis</feature>
    public class SmrLpRep
    {
        public void Collect()
        {
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName(this)))
            {
                // If the query fails, GetRepNoSig returns an empty table, so the bar is reset to
                // zero and GetRep does nothing for this pass.
                DataTable dt = GetRepNoSig(db);
                App.Current.ProgressSubItem.Reset(Progress.ModeType.Bar, "Collecting reputation information", dt.Rows.Count);
                GetRep(db, dt);
                // The second pass reuses the open database and resets the bar so it counts only
                // the process rows.
                dt = GetRepProcesses(db);
                App.Current.ProgressSubItem.Reset(Progress.ModeType.Bar, "Collecting reputation information", dt.Rows.Count);
                GetRep(db, dt);
            }
        }

        /// <summary>
        /// Columns are read by position, so they must follow the field order in GetRepNoSig and
        /// GetRepProcesses: 0 is the file id (cast to long), 1 the directory, 2 the file name, 3
        /// the MD5 and 4 the SHA-256.
        /// </summary>
        private void GetRep(Db db, DataTable dt)
        {
            int cnt = 0;
            const int qryCnt = 50;
            SmrReputationQuery query = null;
            List<SmrFileRep> smrFileRepList = null;
            foreach (DataRow dr in dt.Rows)
            {
                String fileLocation = System.IO.Path.Combine(dr.ItemArray[1].ToString(), dr.ItemArray[2].ToString());
                App.Current.ProgressSubItem.Increment(fileLocation);

                // A count of zero marks the start of a batch, so a fresh query and a matching list
                // are made; the list keeps the same SmrFileRep objects so results can be matched
                // back after the batch is submitted.
                if (cnt == 0)
                {
                    query = new SmrReputationQuery();
                    query.BeginQuery("RRS_CLIENT_GUID_PLACEHOLDER", "reputation-service.example", "Support Tool", null);
                    smrFileRepList = new List<SmrFileRep>();
                }
                SmrFileRep aSmrFileRep = new SmrFileRep((long)dr.ItemArray[0], fileLocation, dr.ItemArray[3].ToString(), dr.ItemArray[4].ToString());
                query.AddToQuery(aSmrFileRep);
                smrFileRepList.Add(aSmrFileRep);

                // The post-increment compares the count before it grows, so a batch is flushed
                // only when cnt was 51, which is the 52nd row in it. With 120 rows, batches of 52,
                // 52 and a final 16 are written.
                if (cnt++ > qryCnt)
                {
                    WriteRepData(db, query, smrFileRepList);
                    cnt = 0;
                }
            }

            // This sends the rows left after the last full batch. With an exact multiple of 52
            // rows, cnt is already 0 and nothing is sent twice, and an empty table never creates a
            // query.
            if (cnt > 0)
            {
                WriteRepData(db, query, smrFileRepList);
            }
        }

        /// <summary>
        /// The inner joins keep only load-point rows that have both a file and a directory record.
        /// A DbException is swallowed and an empty table is returned.
        /// </summary>
        private DataTable GetRepNoSig(Db db)
        {
            try
            {
                Sql<SmrLpFileTbl> sql = new Sql<SmrLpFileTbl>(db);
                sql.AddFields(SmrLpFileTbl.FileIdFK, FsDirectories.Path_LTH, FsFiles.Filename_LTH,
                    FsFiles.MD5_LTH, FsFiles.SHA256_LTH);
                sql.Join(SqlInst.JoinType.Inner, FsFiles.UID, SmrLpFileTbl.FileIdFK);
                sql.Join(SqlInst.JoinType.Inner, FsDirectories.UID, FsFiles.ParentDirectory_LTH);
                sql.Where.And<int>(FsFiles.SigStatusI, SqlWhere.Operator.NotEqualTo, (int)SigStatusType.Valid);
                return sql.ExecuteRows(DbException.Throw.Yes);
            }
            catch (DbException)
            {
            }
            return new DataTable();
        }

        /// <summary>
        /// Returns the same five columns as GetRepNoSig, in the order GetRep expects; a DbException
        /// also gives an empty table.
        /// </summary>
        private DataTable GetRepProcesses(Db db)
        {
            try
            {
                Sql<ProcessTbl> sql = new Sql<ProcessTbl>(db);
                sql.AddFields(ProcessTbl.FileIdFK, FsDirectories.Path_LTH, FsFiles.Filename_LTH,
                    FsFiles.MD5_LTH, FsFiles.SHA256_LTH);
                sql.Join(SqlInst.JoinType.Left, FsFiles.UID, ProcessTbl.FileIdFK);
                sql.Join(SqlInst.JoinType.Left, FsDirectories.UID, FsFiles.ParentDirectory_LTH);
                sql.Where.And<int>(FsFiles.SigStatusI, SqlWhere.Operator.EqualTo, (int)SigStatusType.Valid);
                return sql.ExecuteRows(DbException.Throw.Yes);
            }
            catch (DbException)
            {
            }
            return new DataTable();
        }

        /// <summary>
        /// This method gets the count of the files not signed.
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public int GetUnSignedFileCount(Db db)
        {
            // SmrLpTest sets the File source only for a file with a valid signature and a
            // non-negative score total, so every other source counts here.
            return FileCnt(db, SqlWhere.Operator.NotEqualTo, SmrLpFileTbl.StatusSourceType.File);
        }

        public int GetSignedFileCount(Db db)
        {
            return FileCnt(db, SqlWhere.Operator.EqualTo, SmrLpFileTbl.StatusSourceType.File);
        }

        /// <summary>
        /// This is shared by both signature counts; only the comparison operator differs between
        /// the two callers.
        /// </summary>
        private int FileCnt(Db db, SqlWhere.Operator whereOp, SmrLpFileTbl.StatusSourceType sourceType)
        {
            Sql<SmrLpFileTbl> sql = new Sql<SmrLpFileTbl>(db);
            sql.Where.And<int>(SmrLpFileTbl.SourceStatusI, whereOp, (int)sourceType);
            return sql.RowCount();
        }

        /// <summary>
        /// SmrLpTest stores Good with a Reputation source for an unsigned file with a trusted
        /// reputation and a non-negative total.
        /// </summary>
        public int GetGoodRep(Db db)
        {
            Sql<SmrLpFileTbl> sql = new Sql<SmrLpFileTbl>(db);
            sql.Where.And<int>(SmrLpFileTbl.SourceStatusI, SqlWhere.Operator.EqualTo, (int)SmrLpFileTbl.StatusSourceType.Reputation);
            sql.Where.And<int>(SmrLpFileTbl.StatusI, SqlWhere.Operator.EqualTo, (int)SmrLpFileTbl.StatusType.Good);
            return sql.RowCount();
        }

        /// <summary>
        /// Malware with a Reputation source is set only for a NoTrustSome or NoTrustMany
        /// reputation, whatever the score total.
        /// </summary>
        public int GetBadRep(Db db)
        {
            Sql<SmrLpFileTbl> sql = new Sql<SmrLpFileTbl>(db);
            sql.Where.And<int>(SmrLpFileTbl.SourceStatusI, SqlWhere.Operator.EqualTo, (int)SmrLpFileTbl.StatusSourceType.Reputation);
            sql.Where.And<int>(SmrLpFileTbl.StatusI, SqlWhere.Operator.EqualTo, (int)SmrLpFileTbl.StatusType.Malware);
            return sql.RowCount();
        }

        /// <summary>
        /// SmrLpTest sets Investigate when a file's score total lies between -99 and -1.
        /// </summary>
        public int GetInvestigated(Db db)
        {
            Sql<SmrLpFileTbl> sql = new Sql<SmrLpFileTbl>(db);
            sql.Where.Or<int>(SmrLpFileTbl.StatusI, SqlWhere.Operator.EqualTo, (int)SmrLpFileTbl.StatusType.Investigate);
            return sql.RowCount();
        }

        /// <summary>
        /// Submit is set for a total of -100 or lower, unless the reputation already marked the
        /// file Malware.
        /// </summary>
        public int GetSubmitted(Db db)
        {
            Sql<SmrLpFileTbl> sql = new Sql<SmrLpFileTbl>(db);
            sql.Where.Or<int>(SmrLpFileTbl.StatusI, SqlWhere.Operator.EqualTo, (int)SmrLpFileTbl.StatusType.Submit);
            return sql.RowCount();
        }


        /// <summary>
        /// Submits one batch, waits, then fetches each file's result by its SHA-256 bytes and
        /// stores it with WriteLpRep. A failure on one file, such as a hash with non-hex
        /// characters, is caught so the rest of the batch continues. A failure while waiting drops
        /// the whole batch without notice.
        /// </summary>
        private void WriteRepData(Db db, SmrReputationQuery query, List<SmrFileRep> smrFileRepList)
        {
            query.SubmitQuery();
            SmrReputation rep = null;
            try
            {
                query.WaitForResults(60000u);
                foreach (SmrFileRep tRep in smrFileRepList)
                {
                    try
                    {
                        byte[] binHash = HexStrToData(tRep.SHA256Hash);
                        rep = query.GetResult(binHash, 60000u);
                        tRep.WriteLpRep(db, rep);
                    }
                    catch (System.Exception) { }
                }

            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Converts two hex digits into each byte. An odd length gets a leading '0', so "abc"
        /// becomes "0abc" and yields {0x0A, 0xBC}. Null returns null, and a non-hex character makes
        /// Convert.ToByte throw a FormatException.
        /// </summary>
        public static byte[] HexStrToData(string str)
        {
            if (str == null)
            {
                return null;
            }
            if ((str.Length % 2) == 1)
            {
                str = '0' + str;
            }
            byte[] data = new byte[str.Length / 2];
            for (int i = 0; i < data.Length; ++i)
            {
                data[i] = Convert.ToByte(str.Substring(i * 2, 2), 16);
            }
            return data;
        }

    }
}
