/*
 * Models one processor core as a processor group plus an affinity bitmask of the logical
 * processors in that group, and moves it to and from the CpuCoreFromAPI table. Store inserts one
 * row per core. LookupAll rebuilds a core from each row, while LookupCount and
 * LookupAffinityBitSum return totals over the table. All lookups catch DbException and return an
 * empty list or 0, so a missing table reads as "no cores".
 */
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.ServiceProcess;
using System.Management;
using Microsoft.Win32;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using GroupAffinity = Alvovio.Diag.Framework.WinApi.Cpu.GroupAffinity;

namespace Alvovio.Diag.Os
{
    public class CpuCore
    {
        /// <summary>
        /// affinity holds one bit per logical processor of this core inside the given group, so
        /// CountThreads counts those bits.
        /// </summary>
        internal CpuCore(int group, ulong affinity)
        {
            Affinity = new GroupAffinity(group, affinity);
        }

        /// <summary>
        /// Reads row[0] as the group and row[1] as the mask, the order of the columns array that
        /// LookupAll selects.
        /// </summary>
        private CpuCore(DataRow row)
        {
            Affinity = new GroupAffinity(SdConvert.ChangeType<int>(row[0]), (ulong)SdConvert.ChangeType<long>(row[1]));
        }

        public GroupAffinity Affinity
        {
            get;
            private set;
        }

        public ICollection<LogicalCpu> Threads
        {
            get;
            private set;
        }

        public CpuPackage Package
        {
            get;
            private set;
        }

        public void Store(Db db)
        {
            Sql<CpuCoreFromAPI> sql = new Sql<CpuCoreFromAPI>(db);
            sql.AddField(CpuCoreFromAPI.Group_LTH, Affinity.Group);
            // The unsigned mask is stored as a signed long and cast back to ulong when read, so a
            // mask with bit 63 set round-trips through a negative number.
            sql.AddField(CpuCoreFromAPI.AffinityMask_LTH, (long)Affinity.Bitmask);
            sql.Insert(DbException.Throw.Yes);
        }

        /// <summary>
        /// The order of this array sets the row indexes that the DataRow constructor reads.
        /// </summary>
        static Field[] columns = new Field[] { CpuCoreFromAPI.Group_LTH, CpuCoreFromAPI.AffinityMask_LTH };

        static internal List<CpuCore> LookupAll(Db db)
        {
            List<CpuCore> cores = new List<CpuCore>();
            try
            {
                Sql<CpuCoreFromAPI> sql = new Sql<CpuCoreFromAPI>(db);
                sql.AddFields(columns);
                DataTable dt = sql.ExecuteRows(DbException.Throw.Yes);
                foreach (DataRow row in dt.Rows)
                {
                    cores.Add(new CpuCore(row));
                }
            }
            catch (DbException) { }
            return cores;
        }

        static internal int LookupCount(Db db)
        {
            try
            {
                Sql<CpuCoreFromAPI> sql = new Sql<CpuCoreFromAPI>(db);
                return sql.RowCount();
            }
            catch (DbException) { }
            return 0;
        }

        /// <summary>
        /// Adds the set bits of every stored mask to count the logical processors covered by all
        /// cores; a DbException at any point returns 0, even if some rows were already counted.
        /// </summary>
        static internal int LookupAffinityBitSum(Db db)
        {
            try
            {
                int sum = 0;
                Sql<CpuCoreFromAPI> sql = new Sql<CpuCoreFromAPI>(db);
                sql.AddField(CpuCoreFromAPI.AffinityMask_LTH);
                DataTable dt = sql.ExecuteRows(DbException.Throw.Yes);
                foreach (DataRow row in dt.Rows)
                {
                    ulong mask = (ulong)SdConvert.ChangeType<long>(row[0]);
                    sum += CountSetBits(mask);
                }
                return sum;
            }
            catch (DbException) { }
            return 0;
        }

        public override string ToString()
        {
            // For example, group 0 with mask 0x3 gives "0:0000000000000003".
            return string.Format("{0}:{1:X16}", Affinity.Group, Affinity.Bitmask);
        }

        public int CountThreads()
        {
            return CountSetBits(Affinity.Bitmask);
        }

        /// <summary>
        /// Adds the low bit and shifts right until nothing is left: 0x0C yields bits 0, 0, 1, 1, so
        /// the count is 2; zero returns 0.
        /// </summary>
        private static int CountSetBits(ulong x)
        {
            int bits = 0;
            while (x != 0UL)
            {
                bits += (int)(x & 1UL);
                x >>= 1;
            }
            return bits;
        }
    }
}
