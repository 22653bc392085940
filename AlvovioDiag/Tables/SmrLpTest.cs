using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One load-point test of a file (Os.SmrLpTest runs the tests and writes these rows).
    /// </summary>
    public class SmrLpTest : TableRow<SmrLpTest, SmrLpTestTbl>
    {
        [FieldProperty(typeof(SmrLpTestTbl), SmrLpTestTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SmrLpTestTbl), SmrLpTestTbl.Fields.FileIdFK)]
        public long FileId { get; set; }

        [FieldProperty(typeof(SmrLpTestTbl), SmrLpTestTbl.Fields.Score_LTH)]
        public int Score { get; set; }

        [FieldProperty(typeof(SmrLpTestTbl), SmrLpTestTbl.Fields.Test_LTH)]
        public string Test { get; set; }

        [FieldProperty(typeof(SmrLpTestTbl), SmrLpTestTbl.Fields.Value_LTH)]
        public string Value { get; set; }

        [FieldProperty(typeof(SmrLpTestTbl), SmrLpTestTbl.Fields.Result_LTH)]
        public string Result { get; set; }

        public SmrLpTest()
        {
        }

        public SmrLpTest(long fileId, int score, string test, string value, string result)
        {
            FileId = fileId;
            Score = score;
            Test = test;
            Value = value;
            Result = result;
        }

        /// <summary>
        /// The tests of the file, in the order they were written.
        /// </summary>
        public static List<SmrLpTest> LookupList(Db db, long fileId)
        {
            SqlWhere where = new SqlWhere();
            where.And(SmrLpTestTbl.FileIdFK, SqlWhere.Operator.Equal, fileId);
            List<SmrLpTest> list = new List<SmrLpTest>(LookupList(db, where));
            list.Sort((a, b) => a.RowId.CompareTo(b.RowId));
            return list;
        }
    }
}
