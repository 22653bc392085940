/*
 * Models a physical processor package as an id plus one affinity mask per processor group, and
 * moves it to and from the CpuPackageFromAPI table. Store writes one row per group, so a package
 * that spans groups takes several rows with the same id. LookupAll reads each row as a one-group
 * package, and the static Merge folds rows with the same id back into one package. That merge
 * relies on CompareTo sorting packages by id.
 */
using System;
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
    public class CpuPackage: IComparable<CpuPackage>
    {
        /// <summary>
        /// Copies the collection into a new list so later merges do not add to the caller's
        /// collection; the GroupAffinity objects themselves are shared.
        /// </summary>
        internal CpuPackage(int id, ICollection<GroupAffinity> affinities)
        {
            Id = id;
            Affinities = new List<GroupAffinity>(affinities);
        }

        internal CpuPackage(int id, int group, ulong affinity_mask)
        {
            Id = id;
            Affinities = new List<GroupAffinity>();
            Affinities.Add(new GroupAffinity(group, affinity_mask));
        }

        /// <summary>
        /// Reads row[0] as the id, row[1] as the group and row[2] as the mask (the order of the
        /// columns array); each row gives exactly one group.
        /// </summary>
        private CpuPackage(DataRow row)
        {
            Id = SdConvert.ChangeType<int>(row[0]);
            Affinities = new List<GroupAffinity>();
            Affinities.Add(new GroupAffinity(SdConvert.ChangeType<int>(row[1]), (ulong)SdConvert.ChangeType<long>(row[2])));
        }

        public int Id
        {
            get;
            private set;
        }

        public List<GroupAffinity> Affinities
        {
            get;
            private set;
        }

        /// <summary>
        /// Inserts one row per group affinity, each repeating Id, so LookupAll can regroup them.
        /// </summary>
        public void Store(Db db)
        {
            foreach (GroupAffinity affinitiy in Affinities)
            {
                Sql<CpuPackageFromAPI> sql = new Sql<CpuPackageFromAPI>(db);
                sql.AddField(CpuPackageFromAPI.Id_LTH, Id);
                sql.AddField(CpuPackageFromAPI.Group_LTH, affinitiy.Group);
                sql.AddField(CpuPackageFromAPI.AffinityMask_LTH, (long)affinitiy.Bitmask);
                sql.Insert(DbException.Throw.Yes);
            }
        }

        static Field[] columns = new Field[] { CpuPackageFromAPI.Id_LTH, CpuPackageFromAPI.Group_LTH, CpuPackageFromAPI.AffinityMask_LTH };

        public static List<CpuPackage> LookupAll(Db db)
        {
            List<CpuPackage> packages = new List<CpuPackage>();
            try
            {
                Sql<CpuPackageFromAPI> sql = new Sql<CpuPackageFromAPI>(db);
                sql.AddFields(columns);
                DataTable dt = sql.ExecuteRows(DbException.Throw.Yes);
                foreach (DataRow row in dt.Rows)
                {
                    packages.Add(new CpuPackage(row));
                }
            }
            catch (DbException) { }
            // Rows are merged even when a DbException stops reading early, so whatever rows were
            // read still come back grouped by id.
            return Merge(packages);
        }

        public override string ToString()
        {
            string txt = "";
            bool comma = false;
            foreach (GroupAffinity affinity in Affinities)
            {
                if (comma)
                    txt += ", ";
                comma = true;
                txt += affinity.ToString();
            }
            return txt;
        }

        /// <summary>
        /// Sorting puts rows with the same id next to each other, and the loop folds each run into
        /// its first element. For example, rows (1, group 0, 0x0F), (1, group 0, 0xF0) and (1,
        /// group 1, 0x01) become one package 1 with group 0 mask 0xFF and group 1 mask 0x01.
        /// Without the sort, a run could be split and the same id would appear twice.
        /// </summary>
        private static List<CpuPackage> Merge(List<CpuPackage> cpus)
        {
            cpus.Sort();
            List<CpuPackage> merged = new List<CpuPackage>();
            for (int i = 0; i < cpus.Count; )
            {
                CpuPackage first = cpus[i];
                int j = i + 1;
                for (; j < cpus.Count; ++j)
                {
                    CpuPackage next = cpus[j];
                    if (first.Id != next.Id)
                        break;
                    first.Merge(next);
                }
                merged.Add(first);
                // Jumps to the first package with a different id, so each input package is visited
                // once.
                i = j;
            }
            return merged;
        }

        /// <summary>
        /// ORs masks into matching groups in place, changing this package's GroupAffinity objects.
        /// Groups missing from this package are added as new copies so the two packages share no
        /// objects.
        /// </summary>
        private void Merge(CpuPackage that)
        {
            foreach(GroupAffinity that_affinity in that.Affinities)
            {
                GroupAffinity this_affinity = null;
                foreach(GroupAffinity affinity in this.Affinities)
                {
                    if (affinity.Group == that_affinity.Group)
                    {
                        this_affinity = affinity;
                        break;
                    }
                }
                if (this_affinity != null)
                {
                    this_affinity.Bitmask |= that_affinity.Bitmask;
                }
                else
                {
                    this.Affinities.Add(new GroupAffinity(that_affinity.Group, that_affinity.Bitmask));
                }
            }
        }

        public int CompareTo(CpuPackage that)
        {
            if (this.Id < that.Id) return -1;
            if (this.Id > that.Id) return +1;
            // With equal ids, the package with fewer groups sorts first; packages read from rows
            // all have one group, so they tie.
            return this.Affinities.Count - that.Affinities.Count;
        }
    }
}
