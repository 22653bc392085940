using System;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework.NativeApi.Cmd
{
	/// <summary>
	/// Reads the image path and the loaded modules of processes that a 32-bit process cannot
	/// inspect itself. The input is the List&lt;int&gt; of process ids; the output a
	/// List&lt;ProcInfo&gt; with one entry per process that could be read.
	/// </summary>
	public class GetOsProcess64 : NativeApiCmd
	{
		public class ProcModule
		{
			public string name;
			public string path;
		}

		public class ProcInfo
		{
			public int processId;
			public string imagePath;
			public List<ProcModule> modules = new List<ProcModule>();
		}

		protected override object Execute(object input)
		{
			List<ProcInfo> processes = new List<ProcInfo>();
			foreach (int processId in (List<int>)input)
			{
				try
				{
					using (System.Diagnostics.Process process = System.Diagnostics.Process.GetProcessById(processId))
					{
						ProcInfo info = new ProcInfo();
						info.processId = processId;
						info.imagePath = process.MainModule.FileName;
						foreach (System.Diagnostics.ProcessModule module in process.Modules)
						{
							ProcModule mod = new ProcModule();
							mod.name = module.ModuleName;
							mod.path = module.FileName;
							info.modules.Add(mod);
						}
						processes.Add(info);
					}
				}
				// A process that ended or denies access is left out.
				catch (Exception) { }
			}
			return processes;
		}
	}
}
