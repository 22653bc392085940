using System;
using System.Collections;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework.NativeApi.Cmd
{
	/// <summary>
	/// Reads the environment ("DOS") variables of the machine, the user and this process.
	/// </summary>
	public class GetDosVariables : NativeApiCmd
	{
		public struct DosVarInfo
		{
			public string Name;
			public string Value;
			public EnvironmentVariableTarget Type;
		}

		/// <summary>
		/// Returns a List&lt;DosVarInfo&gt; holding the machine variables, then the user ones, then
		/// the process ones. A scope that cannot be read adds nothing.
		/// </summary>
		protected override object Execute(object input)
		{
			List<DosVarInfo> variables = new List<DosVarInfo>();
			foreach (EnvironmentVariableTarget target in new EnvironmentVariableTarget[] {
				EnvironmentVariableTarget.Machine, EnvironmentVariableTarget.User, EnvironmentVariableTarget.Process })
			{
				try
				{
					foreach (DictionaryEntry entry in Environment.GetEnvironmentVariables(target))
					{
						DosVarInfo info = new DosVarInfo();
						info.Name = entry.Key.ToString();
						info.Value = entry.Value == null ? string.Empty : entry.Value.ToString();
						info.Type = target;
						variables.Add(info);
					}
				}
				catch (Exception) { }
			}
			return variables;
		}
	}
}
