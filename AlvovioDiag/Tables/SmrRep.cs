using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// The reputation of one file: verdict, prevalence and the date the service first saw it.
    /// </summary>
    public class SmrRep : TableRow<SmrRep, SmrRepTbl>
    {
        [FieldProperty(typeof(SmrRepTbl), SmrRepTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SmrRepTbl), SmrRepTbl.Fields.FileIdFK)]
        public long FileId { get; set; }

        [FieldProperty(typeof(SmrRepTbl), SmrRepTbl.Fields.MD5_LTH)]
        public string MD5 { get; set; }

        [FieldProperty(typeof(SmrRepTbl), SmrRepTbl.Fields.RepI, SmrRepTbl.Fields.Rep_LTHD)]
        public SmrRepTbl.RepType Rep { get; set; }

        [FieldProperty(typeof(SmrRepTbl), SmrRepTbl.Fields.PrevalenceI, SmrRepTbl.Fields.Prevalence_LTHD)]
        public SmrRepTbl.PrevalenceType Prevalence { get; set; }

        [FieldProperty(typeof(SmrRepTbl), SmrRepTbl.Fields.FirstSeen_LTH)]
        public DateTime FirstSeen { get; set; }

        public SmrRep()
        {
        }

        public SmrRep(long fileId, SmrRepTbl.RepType rep, DateTime firstSeen, SmrRepTbl.PrevalenceType prevalence)
        {
            FileId = fileId;
            Rep = rep;
            FirstSeen = firstSeen;
            Prevalence = prevalence;
        }

        /// <summary>
        /// For a file known by its hash only; the file id stays 0.
        /// </summary>
        public SmrRep(string md5, SmrRepTbl.RepType rep, DateTime firstSeen, SmrRepTbl.PrevalenceType prevalence)
            : this(0, rep, firstSeen, prevalence)
        {
            MD5 = md5;
        }

        /// <summary>
        /// The latest reputation stored for the file, or null.
        /// </summary>
        public static SmrRep Lookup(Db db, long fileId)
        {
            SqlWhere where = new SqlWhere();
            where.And(SmrRepTbl.FileIdFK, SqlWhere.Operator.Equal, fileId);
            return Latest(db, where);
        }

        /// <summary>
        /// The latest reputation stored for the hash, or null.
        /// </summary>
        public static SmrRep Lookup(Db db, string md5)
        {
            if (string.IsNullOrEmpty(md5))
            {
                return null;
            }
            SqlWhere where = new SqlWhere();
            where.And(SmrRepTbl.MD5_LTH, SqlWhere.Operator.Equal, md5);
            return Latest(db, where);
        }

        static SmrRep Latest(Db db, SqlWhere where)
        {
            SmrRep latest = null;
            foreach (SmrRep smrRep in LookupList(db, where))
            {
                if (latest == null || smrRep.RowId > latest.RowId)
                {
                    latest = smrRep;
                }
            }
            return latest;
        }
    }
}
