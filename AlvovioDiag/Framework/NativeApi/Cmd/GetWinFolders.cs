using System;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework.NativeApi.Cmd
{
	/// <summary>
	/// Reads the Windows special folders ("known folders"), named as Environment.SpecialFolder
	/// names them, e.g. Desktop, CommonStartup, System, SystemX86 or ProgramFiles.
	/// </summary>
	public class GetWinFolders : NativeApiCmd
	{
		public struct WinFolderInfo
		{
			public string Name;
			public string Path;
		}

		/// <summary>
		/// Returns a List&lt;WinFolderInfo&gt; with one entry per folder this system has; folders
		/// without a location are left out.
		/// </summary>
		protected override object Execute(object input)
		{
			List<WinFolderInfo> folders = new List<WinFolderInfo>();
			List<string> names = new List<string>();
			foreach (Environment.SpecialFolder folder in Enum.GetValues(typeof(Environment.SpecialFolder)))
			{
				string name = folder.ToString();
				// Synonyms (Personal and MyDocuments) share one value and give one entry.
				if (names.Contains(name))
					continue;
				names.Add(name);
				string path;
				try
				{
					path = Environment.GetFolderPath(folder);
				}
				catch (Exception)
				{
					continue;
				}
				if (string.IsNullOrEmpty(path))
					continue;
				WinFolderInfo info = new WinFolderInfo();
				info.Name = name;
				info.Path = path;
				folders.Add(info);
			}
			return folders;
		}
	}
}
