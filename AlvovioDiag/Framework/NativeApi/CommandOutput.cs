using System;
using System.Diagnostics;

namespace Alvovio.Diag.Framework.NativeApi
{
	/// <summary>
	/// Runs a Windows console tool without a window and returns what it printed.
	/// </summary>
	internal static class CommandOutput
	{
		/// <summary>
		/// Throws when the tool cannot be started or ends with a non-zero exit code.
		/// </summary>
		internal static string Run(string fileName, string arguments)
		{
			using (Process tool = new Process())
			{
				tool.StartInfo.FileName = fileName;
				tool.StartInfo.Arguments = arguments;
				tool.StartInfo.UseShellExecute = false;
				tool.StartInfo.RedirectStandardOutput = true;
				tool.StartInfo.CreateNoWindow = true;
				tool.Start();
				// Read to the end before waiting, so the tool never blocks on a full pipe.
				string output = tool.StandardOutput.ReadToEnd();
				tool.WaitForExit();
				if (tool.ExitCode != 0)
					throw new InvalidOperationException(string.Format("{0} {1} ended with exit code {2}.", fileName, arguments, tool.ExitCode));
				return output;
			}
		}

		/// <summary>
		/// The text after the first colon of a "Label: value" line, without surrounding quotes
		/// and blanks.
		/// </summary>
		internal static string ValueOf(string line)
		{
			int colon = line.IndexOf(':');
			if (colon < 0)
				return string.Empty;
			return line.Substring(colon + 1).Trim().Trim('\'').Trim();
		}
	}
}
