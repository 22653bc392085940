using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Os {
	/// <summary>
	/// Loader plugin class for before product plugins
	/// </summary>
	public class BeforeProductPlugins: IPlugin {
		private ObjectName _ObjectName;

		/// <summary>
		/// Runs the three collection groups one after another on the calling thread, drives and
		/// memory first and the OS details last. The source name is not used; every collector
		/// receives the fresh name made below.
		/// </summary>
		public void Init(ObjectName source) {
			_ObjectName = new ObjectName();
			WfDrives(null);
			WfSystemInformation(null);
			WfOsInfo(null);
		}

		/// <summary>
		/// Collects information about drive, memory and network
		/// </summary>
		/// <param name="pool">object to be excuted using the threads</param>
		private void WfDrives(SymThreadPool pool) {
			new ScMemory().DirectCmd(_ObjectName, null);
			CpuInfo.Collect();
			new ScNics().DirectCmd(_ObjectName, null);
			new ScDrives().DirectCmd(_ObjectName, null);
		}

		/// <summary>
		/// Collects system information including hardware and software setting information
		/// </summary>
		/// <param name="pool">object to be excuted using the threads</param>
		private void WfSystemInformation(SymThreadPool pool) {
			new ScSystemInformation().DirectCmd(_ObjectName, null);
			new OsDosEnvironment().DirectCmd(_ObjectName, null);
			new WinFolders().DirectCmd(_ObjectName, null);
			new ScNetStats().DirectCmd(_ObjectName, null);
		}

		/// <summary>
		/// Collects operating system information including OS version and .NET version
		/// </summary>
		/// <param name="pool">object to be excuted using the threads</param>
		private void WfOsInfo(SymThreadPool pool) {
			new ScCurrentCulture().DirectCmd(_ObjectName, null);
			new ScDotNet().DirectCmd(_ObjectName, null);
			new ScSdSystem().DirectCmd(_ObjectName, null);
			// These two values are set before SendPing so they are already in place when it runs.
			OsInfo.Current.DotNetCLR = App.Current.Clr.ToString();
			OsInfo.Current.ReplaceFirstOccurrence = false;
			OsInfo.Current.SendPing();
		}
	}
}
