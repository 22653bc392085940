using System;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Framework.CommandTasks
{
	/// <summary>
	/// Small helpers of the firewall collectors: list text and file collection.
	/// </summary>
	public static class Utilities
	{
		/// <summary>
		/// Splits a separated list into trimmed entries without empty ones; null gives an empty
		/// array.
		/// </summary>
		public static string[] Split(string text, char separator)
		{
			if (string.IsNullOrEmpty(text))
				return new string[0];
			string[] parts = text.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < parts.Length; i++)
				parts[i] = parts[i].Trim();
			return parts;
		}

		/// <summary>
		/// Joins the entries with the separator; null gives an empty string.
		/// </summary>
		public static string BuildString(string[] parts, char separator)
		{
			if (parts == null)
				return string.Empty;
			return string.Join(separator.ToString(), parts);
		}

		/// <summary>
		/// Collects the file the path names, with its environment variables expanded, and
		/// returns its file row id; 0 when the path is empty or the file cannot be collected.
		/// </summary>
		public static long CollectFile(Db db, string path)
		{
			if (string.IsNullOrEmpty(path))
				return 0;
			try
			{
				return FileInfoCollector.CollectFileInfo(db, Environment.ExpandEnvironmentVariables(path), SystemView.Native);
			}
			catch (Exception)
			{
				return 0;
			}
		}
	}
}
