using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One process recorded by ScProcessAll, read back from ProcessTbl.
    /// </summary>
    public class Process : TableRow<Process, ProcessTbl>
    {
        [FieldProperty(typeof(ProcessTbl), ProcessTbl.Fields.ProcessID_LTH)]
        public int ProcessId { get; set; }

        [FieldProperty(typeof(ProcessTbl), ProcessTbl.Fields.ProcessName_LTH)]
        public string ProcessName { get; set; }

        /// <summary>
        /// Row id of the process image file; 0 when it was not collected.
        /// </summary>
        [FieldProperty(typeof(ProcessTbl), ProcessTbl.Fields.FileIdFK)]
        public long FileId { get; set; }

        /// <summary>
        /// The name of the process with the given id, or an empty string when no process with
        /// that id was recorded.
        /// </summary>
        public static string LookupNameByPID(Db db, int processId)
        {
            SqlWhere where = new SqlWhere();
            where.And(ProcessTbl.ProcessID_LTH, SqlWhere.Operator.Equal, processId);
            Process process = Lookup(db, where, null);
            return (process == null || process.ProcessName == null) ? string.Empty : process.ProcessName;
        }
    }
}
