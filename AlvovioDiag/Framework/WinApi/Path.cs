using System;
using System.IO;

namespace Alvovio.Diag.Framework.WinApi
{
	/// <summary>
	/// Path text helpers in the manner of the shell's path functions.
	/// </summary>
	public static partial class Path
	{
		/// <summary>
		/// Removes the double quotes around a whole path, as PathUnquoteSpaces does:
		/// "\"C:\Program Files\a.exe\"" gives "C:\Program Files\a.exe". Text not quoted at both ends
		/// is returned as it is, without surrounding blanks.
		/// </summary>
		public static string UnquoteSpaces(string path)
		{
			if (path == null)
				return null;
			string text = path.Trim();
			if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
				return text.Substring(1, text.Length - 2);
			return text;
		}

		/// <summary>
		/// Splits a command line into the program file and its arguments. A quoted program ends at
		/// its closing quote. An unquoted one is searched the way CreateProcess does: the shortest
		/// part before a blank that names an existing file (with or without ".exe") is the
		/// program; if none does, the program ends at the first blank. Returns false for an empty
		/// command line.
		/// </summary>
		public static bool SplitFileCmdLine(string cmdLine, out string file, out string args)
		{
			file = string.Empty;
			args = string.Empty;
			if (string.IsNullOrEmpty(cmdLine) || cmdLine.Trim().Length == 0)
				return false;
			string text = cmdLine.Trim();

			if (text[0] == '"')
			{
				int close = text.IndexOf('"', 1);
				if (close < 0)
				{
					file = text.Substring(1);
					return true;
				}
				file = text.Substring(1, close - 1);
				args = text.Substring(close + 1).Trim();
				return true;
			}

			for (int blank = text.IndexOf(' '); blank >= 0; blank = text.IndexOf(' ', blank + 1))
			{
				string candidate = text.Substring(0, blank);
				if (File.Exists(candidate) || File.Exists(candidate + ".exe"))
				{
					file = candidate;
					args = text.Substring(blank + 1).Trim();
					return true;
				}
			}

			int first = text.IndexOf(' ');
			if (first < 0)
			{
				file = text;
				return true;
			}
			file = text.Substring(0, first);
			args = text.Substring(first + 1).Trim();
			return true;
		}
	}
}
