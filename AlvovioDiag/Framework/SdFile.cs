/*
 * Folder helpers. IsFolderPresent creates a missing folder and reports whether it exists
 * afterward, with any creation error text in errString. CopyFolderAll uses it for the destination,
 * then copies top-level files only, overwriting existing ones and skipping any file that fails.
 */
using System;
using System.IO;
using System.Windows;

namespace Alvovio.Diag.Framework
{
	public class SdFile
	{
		public static bool IsFolderPresent(string folder, out string errString)
		{
			errString = string.Empty;
			if (!Directory.Exists(folder))
			{
				try
				{
					Directory.CreateDirectory(folder);
				}
				catch (Exception ex)
				{
					errString = ex.ToString();
				}
				return Directory.Exists(folder);
			}
			return true;
		}

		public static void CopyFolderAll(string sourceFolder, string destFolder)
		{
			string errString = string.Empty;
			if (IsFolderPresent(destFolder, out errString))
			{
				if (Directory.Exists(sourceFolder))
				{
					string[] files = System.IO.Directory.GetFiles(sourceFolder);

					foreach (string s in files)
					{
						string fileName = System.IO.Path.GetFileName(s);
						string destFile = System.IO.Path.Combine(destFolder, fileName);

						try
						{
							System.IO.File.Copy(s, destFile, true);
						}
						catch (Exception)
						{
						}
					}
				}
			}
		}
	}
}
