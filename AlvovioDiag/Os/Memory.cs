using System;
using System.Runtime.InteropServices;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Physical and virtual memory of the scanned machine, in bytes, as ScMemory records it.
	/// </summary>
	public class Memory : DbVarClass<Memory>
	{
		protected override string Dll
		{
			get { return "Os.dll"; }
		}

		/// <summary>
		/// Percent of physical memory in use, 0 to 100.
		/// </summary>
		public uint MemoryLoad { get; set; }
		public ulong TotalPhys { get; set; }
		public ulong AvailPhys { get; set; }
		public ulong TotalPageFile { get; set; }
		public ulong AvailPageFile { get; set; }
		public ulong TotalVirtual { get; set; }
		public ulong AvailVirtual { get; set; }

		/// <summary>
		/// TotalPhys as display text, e.g. "7.88 GB".
		/// </summary>
		public string TotalPhysStr { get; set; }

		/// <summary>
		/// Compares two byte counts: negative, zero or positive as left is below, equal to or
		/// above right.
		/// </summary>
		public int CompareTo(ulong left, ulong right)
		{
			return left.CompareTo(right);
		}
	}

	/// <summary>
	/// Records the memory status of the machine.
	/// </summary>
	public class ScMemory : Collector
	{
		[StructLayout(LayoutKind.Sequential)]
		private struct MEMORYSTATUSEX
		{
			public uint dwLength;
			public uint dwMemoryLoad;
			public ulong ullTotalPhys;
			public ulong ullAvailPhys;
			public ulong ullTotalPageFile;
			public ulong ullAvailPageFile;
			public ulong ullTotalVirtual;
			public ulong ullAvailVirtual;
			public ulong ullAvailExtendedVirtual;
		}

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);

		public override SdCmdTbl.Status Run()
		{
			MEMORYSTATUSEX status = new MEMORYSTATUSEX();
			status.dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
			if (!GlobalMemoryStatusEx(ref status))
				return SdCmdTbl.Status.Failed;

			Memory memory = new Memory();
			memory.MemoryLoad = status.dwMemoryLoad;
			memory.TotalPhys = status.ullTotalPhys;
			memory.TotalPhysStr = MemorySize.ToText(status.ullTotalPhys);
			memory.AvailPhys = status.ullAvailPhys;
			memory.TotalPageFile = status.ullTotalPageFile;
			memory.AvailPageFile = status.ullAvailPageFile;
			memory.TotalVirtual = status.ullTotalVirtual;
			memory.AvailVirtual = status.ullAvailVirtual;

			Sql.TransactionBegin(Db);
			memory.Write(Db);
			new ScVarClassView(Source, @"Os_LT\Info_LT\Memory_LT", memory.GetType().ToString()).Write(Db);
			Sql.TransactionEnd(Db);
			return SdCmdTbl.Status.Succeeded;
		}
	}
}
