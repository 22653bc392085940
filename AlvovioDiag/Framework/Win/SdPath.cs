namespace Alvovio.Diag.Framework.Win
{
	using System;
	using System.IO;

	using Alvovio.Diag;
	using Alvovio.Diag.Framework.WinApi;

	/// <summary>
	///   The Path class, which contains static helper methods for file paths and
	///   directories.
	/// </summary>
	[TESTED]
	public class
	SdPath
	{
		/// <summary>
		///   Return file path string in API expected format, e.g. "%systemroot%\\filename.dll".
		/// </summary>
		/// <param name="filePath">The path to convert.</param>
		[TESTED]
		public static String
		CorrectApiPathSpec (String filePath)
		{
			if (String.IsNullOrEmpty(filePath)) {
				return filePath;
			}
			// The whole path is lower-cased, so the result differs in case from the input even
			// when nothing is replaced.
			String str = filePath.ToLower();
			str = ReplaceFilePathString(str, "\\systemroot\\", "%systemroot%\\");
			str = ReplaceFilePathString(str, "\\windows\\", "%windir%\\");
			if (str.Length > 2 && str[1] == ':' && str[2] == '%') {
				str = str.Substring(2);
			}
			// A relative path starting with system32 is anchored under the Windows directory.
			if (str.StartsWith("system32\\")) {
				// eg: implicit %systemroot%\\
				str = ReplaceFilePathString(str, "system32\\", "%windir%\\system32\\");
			}

			return str;
		}

		private static String
		ReplaceFilePathString (String @file, String searchfor, String replaceWith)
		{
			if (@file.IndexOf(searchfor) != -1) {
				return @file.Replace(searchfor, replaceWith);
			}
			return @file;
		}


		/// <summary>
		///   Create subdirectory if it doesn't exist already.
		/// </summary>
		/// <param name="dirPath">Path to folder.</param>
		/// <returns>True if successful created.</returns>
		[TESTED]
		public static bool
		CreateDirPath (String dirPath)
		{
			// Tests File.Exists, so a path naming an existing file reports success without
			// creating anything.
			if (File.Exists(dirPath)) {
				return true;
			}

			String[] pathParts = dirPath.Split(System.IO.Path.DirectorySeparatorChar);
			String fullParentPath = String.Empty;
			foreach (String s in pathParts) {
				if (String.IsNullOrEmpty(fullParentPath)) {
					// The first component, normally a drive like "C:", must already exist;
					// relative paths whose first folder is missing fail. It is empty for a path
					// rooted at the root folder ("/home"), which exists like a drive.
					bool isRoot = s.Length == 0 && dirPath.Length > 0
						&& System.IO.Path.GetPathRoot(dirPath) == System.IO.Path.DirectorySeparatorChar.ToString();
					if (isRoot == false && Directory.Exists(s) == false) {
						return false;
					}
					fullParentPath = s + System.IO.Path.DirectorySeparatorChar;
				}
				else {
					fullParentPath = System.IO.Path.Combine(fullParentPath, s);
					if (Directory.Exists(fullParentPath) == false) {
						try {
							Directory.CreateDirectory(fullParentPath);
						}
						catch (Exception) {
							// do nothing
						}
						// Creation errors are swallowed and success is judged only by whether the
						// folder exists afterwards, so a race with another creator still succeeds.
						if (Directory.Exists(fullParentPath) == false) {
							return false;
						}
					}
				}
			}

			return true;
		}
	}
}
