using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// One processor model of the machine as stored in the CpuModel table: its clock and how many
    /// logical processors of that model there are.
    /// </summary>
    public class CpuModelInfo : TableRow<CpuModelInfo, CpuModel>
    {
        [FieldProperty(typeof(CpuModel), CpuModel.Fields.LogicalCPUCount_LTH)]
        public int Count { get; set; }

        [FieldProperty(typeof(CpuModel), CpuModel.Fields.MHz_LTH)]
        public int MHz { get; set; }

        /// <summary>
        /// Every processor model stored, one entry per row.
        /// </summary>
        public static List<CpuModelInfo> LookupAll(Db db)
        {
            return new List<CpuModelInfo>(LookupList(db));
        }
    }
}
