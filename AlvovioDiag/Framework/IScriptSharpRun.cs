using System;

namespace Alvovio.Diag.Framework
{
	/// <summary>
	/// Marks the class of a compiled script that ScriptSharpEx creates; its Run method is found by reflection.
	/// </summary>
	public interface IScriptSharpRun
	{
	}
}
