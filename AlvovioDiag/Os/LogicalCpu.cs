/*
 * Models one logical processor (hardware thread) by package, core and thread ids and a single-bit
 * affinity within its processor group, and moves it to and from the CpuLogical table. Store
 * inserts one row per thread. The static lookups read that table back as objects, a row count, or
 * the number of distinct packages and cores. Every lookup catches DbException and returns an empty
 * list or 0. CompareTo orders threads by package, then core, then thread id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceProcess;
using System.Management;
using Microsoft.Win32;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using GroupAffinity = Alvovio.Diag.Framework.WinApi.Cpu.GroupAffinity;

namespace Alvovio.Diag.Os
{
    public class LogicalCpu: IComparable<LogicalCpu>
    {
        internal LogicalCpu(int pid, int cid, int tid, int group, int affin_bit)
        {
            PackageId = pid;
            CoreId = cid;
            ThreadId = tid;
            // affin_bit picks this thread's bit, so 5 gives mask 0x20. C# uses only the low six
            // bits of a ulong shift count, so the useful range is 0 to 63.
            Affinity = new GroupAffinity(group, (1UL << affin_bit));
        }

        private LogicalCpu(DataRow row)
        {
            PackageId = SdConvert.ChangeType<int>(row[0]);
            CoreId = SdConvert.ChangeType<int>(row[1]);
            ThreadId = SdConvert.ChangeType<int>(row[2]);
            // Column order here follows the columns array: package, core, thread, group, mask.
            Affinity = new GroupAffinity(SdConvert.ChangeType<int>(row[3]), (ulong)SdConvert.ChangeType<long>(row[4]));
        }

        public int PackageId
        {
            get;
            private set;
        }

        public int CoreId
        {
            get;
            private set;
        }

        public int ThreadId
        {
            get;
            private set;
        }

        public GroupAffinity Affinity
        {
            get;
            private set;
        }

        public CpuCore Core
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
            Sql<CpuLogical> sql = new Sql<CpuLogical>(db);
            sql.AddField(CpuLogical.PackageId_LTH, PackageId);
            sql.AddField(CpuLogical.CoreId_LTH, CoreId);
            sql.AddField(CpuLogical.SmtId_LTH, ThreadId);
            sql.AddField(CpuLogical.Group_LTH, Affinity.Group);
            // The mask is stored as a signed long, so bit 63 is kept as a negative value and cast
            // back to ulong on read.
            sql.AddField(CpuLogical.AffinityMask_LTH, (long)Affinity.Bitmask);
            sql.Insert(DbException.Throw.Yes);
        }

        static Field[] columns = new Field[] { CpuLogical.PackageId_LTH, CpuLogical.CoreId_LTH, CpuLogical.SmtId_LTH, CpuLogical.Group_LTH, CpuLogical.AffinityMask_LTH };

        static internal List<LogicalCpu> LookupAll(Db db)
        {
            List<LogicalCpu> cpus = new List<LogicalCpu>();
            try
            {
                Sql<CpuLogical> sql = new Sql<CpuLogical>(db);
                sql.AddFields(columns);
                DataTable dt = sql.ExecuteRows(DbException.Throw.Yes);
                foreach (DataRow row in dt.Rows)
                {
                    cpus.Add(new LogicalCpu(row));
                }
            }
            catch (DbException) { }
            return cpus;
        }

        static internal int LookupCount(Db db)
        {
            try
            {
                Sql<CpuLogical> sql = new Sql<CpuLogical>(db);
                return sql.RowCount();
            }
            catch (DbException) { }
            return 0;
        }

        /// <summary>
        /// Counts the rows of a query that selects distinct package ids, giving one row per
        /// package.
        /// </summary>
        static internal int LookupPackageCount(Db db)
        {
            try
            {
                Sql<CpuLogical> sql = new Sql<CpuLogical>(db);
                sql.AddFieldKeyword(CpuLogical.PackageId_LTH, Sql.Keyword.Distinct);
                return sql.RowCount();
            }
            catch (DbException) { }
            return 0;
        }

        /// <summary>
        /// The same core number can occur in different packages, so each core is keyed by its
        /// package and core id together.
        /// </summary>
        static internal int LookupCoreCount(Db db)
        {
            try
            {
                Sql<CpuLogical> sql = new Sql<CpuLogical>(db);
                sql.AddField(CpuLogical.PackageId_LTH);
                sql.AddField(CpuLogical.CoreId_LTH);

                List<int> cores = new List<int>();
                DataTable dt = sql.ExecuteRows(DbException.Throw.Yes);
                foreach (DataRow row in dt.Rows)
                {
                    int pid = SdConvert.ChangeType<int>(row[0]);
                    int cid = SdConvert.ChangeType<int>(row[1]);
                    // The key puts the package id above bit 16: package 1, core 3 gives 65536 + 3
                    // = 65539. Keys stay distinct only while core ids fit in 0 to 65535.
                    if (!cores.Contains((pid<<16) + cid))
                    {
                        cores.Add((pid << 16) + cid);
                    }
                }
                return cores.Count;
            }
            catch (DbException) { }
            return 0;
        }

        public override string ToString()
        {
            string str = PackageId + ":" + CoreId + ":" + ThreadId + " (" + Affinity.ToString() + ")";
            return str;
        }

        /// <summary>
        /// Affinity is not compared, so two threads with equal ids rank as equal whatever their
        /// masks.
        /// </summary>
        public int CompareTo(LogicalCpu that)
        {
            if (this.PackageId < that.PackageId) return -1;
            if (this.PackageId > that.PackageId) return +1;
            if (this.CoreId < that.CoreId) return -1;
            if (this.CoreId > that.CoreId) return +1;
            if (this.ThreadId < that.ThreadId) return -1;
            if (this.ThreadId > that.ThreadId) return +1;
            return 0;
        }
    }
}
