using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Alvovio.Diag.Framework.NativeApi.Cmd
{
	/// <summary>
	/// Writes a minidump file for each requested process. The input is a MinidumpParams; the
	/// output the List&lt;ProcessId&gt; of the dumps written, where name holds the path of the
	/// dump file.
	/// </summary>
	public class CollectMinidumps : NativeApiCmd
	{
		public class ProcessId
		{
			public int id;
			public bool is_64bit;
			/// <summary>
			/// The process image name in a request; the dump file path in a result.
			/// </summary>
			public string name;
		}

		public class MinidumpParams
		{
			/// <summary>
			/// Folder the dump files are written to.
			/// </summary>
			public string tempdir;
			public List<ProcessId> processes;
		}

		protected override object Execute(object input)
		{
			MinidumpParams request = (MinidumpParams)input;
			List<ProcessId> completed = new List<ProcessId>();
			foreach (ProcessId pid in request.processes)
			{
				string dumpFile = Path.Combine(request.tempdir,
					string.Format("{0}_{1}.dmp", Path.GetFileNameWithoutExtension(pid.name), pid.id));
				try
				{
					using (System.Diagnostics.Process process = System.Diagnostics.Process.GetProcessById(pid.id))
					using (FileStream file = new FileStream(dumpFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
					{
						if (!MiniDumpWriteDump(process.Handle, (uint)pid.id, file.SafeFileHandle.DangerousGetHandle(),
							MiniDumpNormal, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero))
						{
							throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
						}
					}
					ProcessId done = new ProcessId();
					done.id = pid.id;
					done.is_64bit = pid.is_64bit;
					done.name = dumpFile;
					completed.Add(done);
				}
				catch (Exception)
				{
					// A dump that could not be written is not left behind half written.
					try { File.Delete(dumpFile); } catch (Exception) { }
				}
			}
			return completed;
		}

		private const uint MiniDumpNormal = 0x00000000;

		[DllImport("dbghelp.dll", SetLastError = true)]
		private static extern bool MiniDumpWriteDump(IntPtr hProcess, uint ProcessId, IntPtr hFile, uint DumpType,
			IntPtr ExceptionParam, IntPtr UserStreamParam, IntPtr CallbackParam);
	}
}
