using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// A process a script names, e.g. in the process list of ScProcessAll; Name is the process
	/// name without ".exe".
	/// </summary>
	public class ScProcess : ScriptItem
	{
		public ScProcess()
		{
		}

		public ScProcess(string name)
			: base(name)
		{
		}
	}
}
