/*
 * Contract for an object run with a variable argument list.
 */
using System;

namespace Alvovio.Diag.Framework
{
	[Obsolete("use ScriptSharpEx()")]
	public interface IScriptSharp
	{
		object Run(params object[] list);
	}
}
