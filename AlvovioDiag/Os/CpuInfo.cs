using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;
using GroupAffinity = Alvovio.Diag.Framework.WinApi.Cpu.GroupAffinity;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Records the processor packages, cores and logical processors of the machine and counts
	/// them from the database.
	/// </summary>
	public static class CpuInfo
	{
		/// <summary>
		/// Reads the processor layout from the system and stores it. Systems with processor groups
		/// (Windows 7 and later) are read with the extended call, older ones with the plain call
		/// in group 0. Nothing is stored when neither call answers.
		/// </summary>
		public static void Collect()
		{
			List<CpuPackage> packages = new List<CpuPackage>();
			List<CpuCore> cores = new List<CpuCore>();
			List<LogicalCpu> threads = new List<LogicalCpu>();
			try
			{
				if (!ReadLayoutEx(packages, cores, threads))
					ReadLayout(packages, cores, threads);
			}
			catch (Exception)
			{
				return;
			}

			using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
			{
				Sql.TransactionBegin(db);
				try
				{
					foreach (CpuPackage package in packages)
						package.Store(db);
					foreach (CpuCore core in cores)
						core.Store(db);
					foreach (LogicalCpu thread in threads)
						thread.Store(db);
					Sql.TransactionEnd(db);
				}
				catch (DbException)
				{
					Sql.TransactionRollBack(db);
				}
			}
		}

		/// <summary>
		/// Number of processor cores stored by Collect.
		/// </summary>
		public static int CountCores(Db db)
		{
			return CpuCore.LookupCount(db);
		}

		/// <summary>
		/// Number of logical processors (hardware threads) stored by Collect.
		/// </summary>
		public static int CountThreads(Db db)
		{
			return LogicalCpu.LookupCount(db);
		}

		private static bool ReadLayoutEx(List<CpuPackage> packages, List<CpuCore> cores, List<LogicalCpu> threads)
		{
			List<Cpu.SystemLogicalProcessorInformationEx> info;
			try
			{
				info = Cpu.GetLogicalProcessorInformationEx(Cpu.LogicalProcessorRelationship.RelationAll);
			}
			catch (EntryPointNotFoundException)
			{
				return false;
			}
			if (info == null)
				return false;

			foreach (Cpu.SystemLogicalProcessorInformationEx entry in info)
			{
				if (entry.Relationship == Cpu.LogicalProcessorRelationship.RelationProcessorPackage)
					packages.Add(new CpuPackage(packages.Count, entry.Processor.GroupMask));
				else if (entry.Relationship == Cpu.LogicalProcessorRelationship.RelationProcessorCore
					&& entry.Processor.GroupMask.Length > 0)
					cores.Add(new CpuCore(entry.Processor.GroupMask[0].Group, entry.Processor.GroupMask[0].Bitmask));
			}
			AddThreads(packages, cores, threads);
			return true;
		}

		private static void ReadLayout(List<CpuPackage> packages, List<CpuCore> cores, List<LogicalCpu> threads)
		{
			List<Cpu.SystemLogicalProcessorInformation> info = Cpu.GetLogicalProcessorInformation();
			if (info == null)
				return;
			foreach (Cpu.SystemLogicalProcessorInformation entry in info)
			{
				ulong mask = entry.ProcessorMask.ToUInt64();
				if (entry.Relationship == Cpu.LogicalProcessorRelationship.RelationProcessorPackage)
					packages.Add(new CpuPackage(packages.Count, 0, mask));
				else if (entry.Relationship == Cpu.LogicalProcessorRelationship.RelationProcessorCore)
					cores.Add(new CpuCore(0, mask));
			}
			AddThreads(packages, cores, threads);
		}

		/// <summary>
		/// One logical processor per set bit of each core mask. Cores are numbered in the order
		/// the system lists them and threads within their core; a core belongs to the package
		/// whose mask in the same group covers its bits.
		/// </summary>
		private static void AddThreads(List<CpuPackage> packages, List<CpuCore> cores, List<LogicalCpu> threads)
		{
			for (int coreId = 0; coreId < cores.Count; coreId++)
			{
				GroupAffinity core = cores[coreId].Affinity;
				int packageId = 0;
				foreach (CpuPackage package in packages)
				{
					foreach (GroupAffinity affinity in package.Affinities)
					{
						if (affinity.Group == core.Group && (affinity.Bitmask & core.Bitmask) != 0)
							packageId = package.Id;
					}
				}
				int threadId = 0;
				for (int bit = 0; bit < 64; bit++)
				{
					if ((core.Bitmask & (1UL << bit)) != 0)
						threads.Add(new LogicalCpu(packageId, coreId, threadId++, core.Group, bit));
				}
			}
		}
	}
}
