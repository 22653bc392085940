/*
 * Maps rows of SmrLpFileTbl and reads or updates them by file id. New objects start as NotTested
 * with no status source and a score of 0. UpdateScore later writes a status, source and score
 * back, and the static Update sets RepId on the row that Lookup finds. LookupListNotTested returns
 * the rows still at NotTested, and LookupListSorted returns all rows ordered by file name.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    public class SmrLpFile : TableRow<SmrLpFile, SmrLpFileTbl>
    {
        [FieldProperty(typeof(SmrLpFileTbl), SmrLpFileTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SmrLpFileTbl), SmrLpFileTbl.Fields.FileIdFK)]
        public long FileId { get; set; }

        [FieldProperty(typeof(SmrLpFileTbl), SmrLpFileTbl.Fields.SmrRepIdFK)]
        public long RepId { get; set; }

        [FieldProperty(typeof(SmrLpFileTbl), SmrLpFileTbl.Fields.FileName_LTH)]
        public string FileName { get; set; }

        [FieldProperty(typeof(SmrLpFileTbl), SmrLpFileTbl.Fields.FileTypeI)]
        public Smr.ProgramType FileType { get; set; }

        [FieldProperty(typeof(SmrLpFileTbl), SmrLpFileTbl.Fields.StatusI, SmrLpFileTbl.Fields.Status_LTHD)]
        public SmrLpFileTbl.StatusType Status { get; set; }

        [FieldProperty(typeof(SmrLpFileTbl), SmrLpFileTbl.Fields.SourceStatusI, SmrLpFileTbl.Fields.SourceStatus_LTHD)]
        public SmrLpFileTbl.StatusSourceType StatusSource { get; set; }

        [FieldProperty(typeof(SmrLpFileTbl), SmrLpFileTbl.Fields.Score_LTH)]
        public int Score { get; set; }

        /// <summary>
        /// NotTested and None are both value 0 of their enums. A new object therefore matches a row
        /// whose StatusI and SourceStatusI are 0 and whose score is 0.
        /// </summary>
        public SmrLpFile()
        {
            Status = SmrLpFileTbl.StatusType.NotTested;
            StatusSource = SmrLpFileTbl.StatusSourceType.None;
            Score = 0;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the NotTested, None and 0 start values
        /// apply before the file fields are set.
        /// </summary>
        public SmrLpFile(long fileId, string fileName, Smr.ProgramType fileType) : this()
        {
            FileId = fileId;
            FileName = fileName;
            FileType = fileType;
        }

        /// <summary>
        /// Sets the properties first, then updates with a filter on FileIdFK equal to this object's
        /// FileId rather than on RowId. Only StatusI, SourceStatusI and Score_LTH are named in the
        /// field list.
        /// </summary>
        public void UpdateScore(Db db, SmrLpFileTbl.StatusType status, SmrLpFileTbl.StatusSourceType statusSource, int score)
        {
            Score = score;
            Status = status;
            StatusSource = statusSource;
            SqlWhere where = new SqlWhere();
            where.And(SmrLpFileTbl.FileIdFK, SqlWhere.Operator.Equal, FileId);
            base.Update(db, new List<Field>() { SmrLpFileTbl.StatusI, SmrLpFileTbl.SourceStatusI, SmrLpFileTbl.Score_LTH },  where);
        }

        /// <summary>
        /// Filters on FileIdFK, which SmrLpFileTbl marks FieldIndex.Unique, and hands that filter
        /// to the inherited Lookup.
        /// </summary>
        public static SmrLpFile Lookup(Db db, long fileId)
        {
            SqlWhere where = new SqlWhere();
            where.And(SmrLpFileTbl.FileIdFK, SqlWhere.Operator.Equal, fileId);

            return (Lookup(db, where));
        }

        /// <summary>
        /// Reads the row for fileId, sets RepId, and writes back only SmrRepIdFK, filtered by the
        /// same fileId. Any exception from the lookup or the write is caught and dropped, so the
        /// caller gets no sign of the failure.
        /// </summary>
        public static void Update(Db db, long fileId, long repId)
        {
            SqlWhere where = new SqlWhere();
            where.And(SmrLpFileTbl.FileIdFK, SqlWhere.Operator.Equal, fileId);

            try
            {
                SmrLpFile smrLpFile = SmrLpFile.Lookup(db, fileId);
                smrLpFile.RepId = repId;

                smrLpFile.Update(db, new List<Field>() { SmrLpFileTbl.SmrRepIdFK }, where);
            }
            catch (Exception)
            {
                // This should never happen since it is called after the fileId has been created.
            }
        }

        /// <summary>
        /// Compares StatusI with the integer form of NotTested, which is 0, since the column stores
        /// the number.
        /// </summary>
        public static List<SmrLpFile> LookupListNotTested(Alvovio.Diag.Framework.Db db)
        {
            SqlWhere where = new SqlWhere();
            where.And(SmrLpFileTbl.StatusI, SqlWhere.Operator.Equal, (int)SmrLpFileTbl.StatusType.NotTested);
            
            return (new List<SmrLpFile>(LookupList(db, where)));
        }

        /// <summary>
        /// Applies no filter, so every row comes back ordered by FileName_LTH ascending, wrapped in
        /// a new list.
        /// </summary>
        public static List<SmrLpFile> LookupListSorted(Alvovio.Diag.Framework.Db db)
        {
            Sql sql = new Sql(db, SmrLpFileTbl.ToString());
            sql.AddOrderBy(SmrLpFileTbl.FileName_LTH, Framework.Sql.OrderBy.Ascending);
            return (new List<SmrLpFile>(LookupList(sql)));
        }
    }
}
