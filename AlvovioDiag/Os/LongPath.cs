using System;
using System.Collections.Generic;
using System.ComponentModel;

using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Framework.WinApi;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Path helpers of the file collector. Paths use '\' and may carry the long-path prefix
	/// "\\?\" (or "\\?\UNC\"); the "NoPrefix" and canonical forms are without it. A canonical
	/// path is absolute, has no "." or ".." parts, no doubled or trailing separators (roots
	/// keep theirs, e.g. "C:\"), and every existing part is spelled as the file system spells
	/// its long name.
	/// </summary>
	public static class LongPath
	{
		private const string Prefix = @"\\?\";
		private const string UncPrefix = @"\\?\UNC\";

		#region Path strings

		/// <summary>
		/// Removes the long-path prefix: "\\?\C:\x" gives "C:\x", "\\?\UNC\srv\s" gives "\\srv\s".
		/// </summary>
		public static string StripPrefix (string path)
		{
			if (String.IsNullOrEmpty (path)) {
				return path;
			}
			if (path.StartsWith (UncPrefix, StringComparison.OrdinalIgnoreCase)) {
				return @"\\" + path.Substring (UncPrefix.Length);
			}
			if (path.StartsWith (Prefix)) {
				return path.Substring (Prefix.Length);
			}
			return path;
		}

		/// <summary>
		/// Joins two parts with one '\'.
		/// </summary>
		public static string Combine (string path1, string path2)
		{
			if (String.IsNullOrEmpty (path1)) {
				return path2;
			}
			if (String.IsNullOrEmpty (path2)) {
				return path1;
			}
			if (path1.EndsWith ("\\")) {
				return path1 + path2.TrimStart ('\\');
			}
			return path1 + "\\" + path2.TrimStart ('\\');
		}

		/// <summary>
		/// The directory part of a path, prefix kept: "C:\a\b.txt" gives "C:\a", "C:\b.txt" gives
		/// "C:\". A path without a separator gives "".
		/// </summary>
		public static string GetDirectory (string path)
		{
			if (String.IsNullOrEmpty (path)) {
				return "";
			}
			string trimmed = TrimEndSeparators (path);
			// '/' separates as '\' does (Windows takes both; Path.Combine under Mono joins with '/').
			int pos = trimmed.LastIndexOfAny (new char[] { '\\', '/' });
			if (pos < 0) {
				return "";
			}
			string dir = trimmed.Substring (0, pos);
			// A drive or a bare root keeps its separator, so the result is a usable directory.
			if (dir.Length == 0 || (dir.Length == 2 && dir[1] == ':') || dir.EndsWith (":")) {
				return dir + "\\";
			}
			return dir;
		}

		/// <summary>
		/// The directory part without the long-path prefix; "" for a root or share, which has no
		/// parent.
		/// </summary>
		public static string GetDirectory_NoPrefix (string path)
		{
			string bare = StripPrefix (path);
			if (String.IsNullOrEmpty (bare) || IsRootOrShare (bare)) {
				return "";
			}
			return GetDirectory (bare);
		}

		/// <summary>
		/// The last part of a path: "C:\a\b.txt" gives "b.txt"; a root gives "".
		/// </summary>
		public static string GetFilename (string path)
		{
			if (String.IsNullOrEmpty (path)) {
				return "";
			}
			string bare = StripPrefix (path);
			if (IsRootOrShare (bare)) {
				return "";
			}
			string trimmed = TrimEndSeparators (bare);
			int pos = trimmed.LastIndexOfAny (new char[] { '\\', '/' });
			return pos < 0 ? trimmed : trimmed.Substring (pos + 1);
		}

		/// <summary>
		/// The extension of the last part with its dot, e.g. ".txt"; "" when it has none.
		/// </summary>
		public static string GetFileExtension (string path)
		{
			string name = GetFilename (path);
			int pos = name.LastIndexOf ('.');
			return pos < 0 ? "" : name.Substring (pos);
		}

		/// <summary>
		/// True for a drive ("C:" or "C:\"), a UNC share ("\\server\share") or the root of the
		/// current drive ("\").
		/// </summary>
		public static bool IsRootOrShare (string path)
		{
			if (String.IsNullOrEmpty (path)) {
				return false;
			}
			string bare = StripPrefix (path);
			if (bare == "\\") {
				return true;
			}
			if (bare.StartsWith (@"\\")) {
				string[] parts = bare.Substring (2).TrimEnd ('\\').Split ('\\');
				return parts.Length <= 2;
			}
			string trimmed = bare.TrimEnd ('\\');
			return trimmed.Length == 2 && trimmed[1] == ':' && Char.IsLetter (trimmed[0]);
		}

		private static string TrimEndSeparators (string path)
		{
			string trimmed = path.TrimEnd ('\\');
			// "C:\" and "\" stay as they are, they are roots.
			if (trimmed.Length == 0 || trimmed.EndsWith (":")) {
				return path;
			}
			return trimmed;
		}

		/// <summary>
		/// Resolves "." and "..", removes doubled and trailing separators and the long-path
		/// prefix, and writes roots in one form ("C:\", "\\server\share", "\").
		/// </summary>
		/// <exception cref="FileCollectorException">The path is empty, relative or climbs above
		/// its root.</exception>
		private static string Normalize (string path)
		{
			if (String.IsNullOrEmpty (path)) {
				throw new FileCollectorException ("Empty path", "");
			}
			string bare = StripPrefix (path.Trim ()).Replace ('/', '\\');

			string root;
			string rest;
			if (bare.StartsWith (@"\\")) {
				string[] share = bare.Substring (2).Split (new char[] { '\\' }, 3);
				if (share.Length < 2 || share[0] == "" || share[1] == "") {
					throw new FileCollectorException ("Invalid share path", path);
				}
				root = @"\\" + share[0] + "\\" + share[1];
				rest = share.Length > 2 ? share[2] : "";
			}
			else if (bare.Length >= 2 && bare[1] == ':' && Char.IsLetter (bare[0])) {
				if (bare.Length > 2 && bare[2] != '\\') {
					throw new FileCollectorException ("Drive-relative path", path);
				}
				root = Char.ToUpperInvariant (bare[0]) + ":\\";
				rest = bare.Substring (2);
			}
			else if (bare.StartsWith ("\\")) {
				root = "\\";
				rest = bare;
			}
			else {
				throw new FileCollectorException ("Path is not absolute", path);
			}

			List<string> parts = new List<string> ();
			foreach (string part in rest.Split ('\\')) {
				if (part == "" || part == ".") {
					continue;
				}
				if (part == "..") {
					if (parts.Count == 0) {
						throw new FileCollectorException ("Path climbs above its root", path);
					}
					parts.RemoveAt (parts.Count - 1);
					continue;
				}
				parts.Add (part);
			}
			if (parts.Count == 0) {
				return root;
			}
			return Combine (root, String.Join ("\\", parts.ToArray ()));
		}

		#endregion

		#region File system queries

		/// <summary>
		/// Finds the file or directory at path. Returns true when it exists; info then holds its
		/// find data, otherwise the error.
		/// </summary>
		public static bool GetFileInfo (string path, out FsData info, bool disable_wow64)
		{
			info = null;
			if (String.IsNullOrEmpty (path) || path.Contains ("*") || path.Contains ("?")) {
				info = new FsData (WinError.ERROR_INVALID_NAME);
				return false;
			}
			FileSystem.WIN32_FIND_DATA data;
			IntPtr handle;
			WinError error = FileSystem.TryFindFirstFile (TrimEndSeparators (path), out data, disable_wow64, out handle);
			if (error == WinError.ERROR_SUCCESS) {
				FileSystem.FindClose (handle);
				info = new FsData (data);
				return true;
			}
			// A failed search that reports no error still means the path was not found.
			info = new FsData (error == WinError.ERROR_SUCCESS ? WinError.ERROR_FILE_NOT_FOUND : error);
			return false;
		}

		/// <summary>
		/// As GetFileInfo, but true only for a directory; a file at path gives
		/// ERROR_PATH_NOT_FOUND.
		/// </summary>
		public static bool GetDirectoryInfo (string path, out FsData info, bool disable_wow64)
		{
			if (!GetFileInfo (path, out info, disable_wow64)) {
				return false;
			}
			if (!info.IsDirectory) {
				info = new FsData (WinError.ERROR_PATH_NOT_FOUND);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the canonical form of path and, in info, what the file system reports for it
		/// (null for a root or share, which cannot be searched for).
		/// </summary>
		/// <exception cref="FileCollectorException">The path cannot be made canonical.</exception>
		public static string GetCanonicalPath (string path, out FsData info, bool disable_wow64)
		{
			info = null;
			string bare = Normalize (path);
			if (IsRootOrShare (bare)) {
				return bare;
			}
			FsData parent_info;
			string parent = GetCanonicalPath (GetDirectory (bare), out parent_info, disable_wow64);
			string name = GetFilename (bare);
			GetFileInfo (bare, out info, disable_wow64);
			// The find data carries the long name as stored, so short (8.3) names and other
			// spellings of the same entry give one canonical path.
			if (info.Exists && !String.IsNullOrEmpty (info.Data.cFileName)) {
				name = info.Data.cFileName;
			}
			return Combine (parent, name);
		}

		/// <summary>
		/// Reads size bytes of the file at path, from its start, or from its end when tail is set.
		/// Fewer bytes are returned when the file is shorter.
		/// </summary>
		/// <exception cref="Win32Exception">The file cannot be opened or read.</exception>
		public static bool ReadFileContents (string path, uint size, bool tail, out byte[] data, bool disable_wow64)
		{
			data = null;
			IntPtr handle;
			WinError error = FileSystem.TryOpenFileForReading (path, disable_wow64, out handle);
			if (error != WinError.ERROR_SUCCESS) {
				throw new Win32Exception ((int)error);
			}
			try {
				if (tail) {
					FileSystem.SeekFile (handle, -(long)size, FileSystem.SeekFrom.End);
				}
				byte[] buffer = new byte[size];
				uint total = 0;
				while (total < size) {
					byte[] chunk = new byte[size - total];
					uint read = FileSystem.ReadFile (handle, size - total, chunk);
					if (read == 0) {
						break;
					}
					Array.Copy (chunk, 0, buffer, total, read);
					total += read;
				}
				if (total < size) {
					Array.Resize (ref buffer, (int)total);
				}
				data = buffer;
				return true;
			}
			finally {
				FileSystem.CloseHandle (handle);
			}
		}

		#endregion

		#region Wow64 file system redirection

		private static string WindowsDirectory
		{
			get { return Environment.GetFolderPath (Environment.SpecialFolder.Windows); }
		}

		/// <summary>
		/// The native System32 directory, e.g. "C:\Windows\System32".
		/// </summary>
		public static string GetSystem32Path ()
		{
			return Combine (WindowsDirectory, "System32");
		}

		private static string GetSysWow64Path ()
		{
			return Combine (WindowsDirectory, "SysWOW64");
		}

		private static string GetSysnativePath ()
		{
			return Combine (WindowsDirectory, "Sysnative");
		}

		/// <summary>
		/// True when path lies below directory (not the directory itself).
		/// </summary>
		private static bool IsBelow (string path, string directory)
		{
			string bare = TrimEndSeparators (StripPrefix (path));
			return bare.Length > directory.Length + 1
				&& bare.StartsWith (directory + "\\", StringComparison.OrdinalIgnoreCase);
		}

		private static bool IsAtOrBelow (string path, string directory)
		{
			return String.Equals (TrimEndSeparators (StripPrefix (path)), directory, StringComparison.OrdinalIgnoreCase)
				|| IsBelow (path, directory);
		}

		/// <summary>
		/// Replaces the directory from at the start of path by to; path must be at or below from.
		/// </summary>
		private static string Replace (string path, string from, string to)
		{
			string bare = TrimEndSeparators (StripPrefix (path));
			return to + bare.Substring (from.Length);
		}

		public static bool IsInSystem32 (string path)
		{
			return IsBelow (path, GetSystem32Path ());
		}

		public static bool IsInSysWow64 (string path)
		{
			return IsBelow (path, GetSysWow64Path ());
		}

		public static bool IsDirectChildOfSysWow64 (string path)
		{
			return IsInSysWow64 (path)
				&& String.Equals (GetDirectory_NoPrefix (path), GetSysWow64Path (), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Where a 32-bit process is sent for path: a path at or below System32 gives the same
		/// path below SysWOW64; any other path is returned unchanged.
		/// </summary>
		public static string Wow64RedirectCandidate (string path)
		{
			string system32 = GetSystem32Path ();
			return IsAtOrBelow (path, system32) ? Replace (path, system32, GetSysWow64Path ()) : path;
		}

		/// <summary>
		/// The inverse of Wow64RedirectCandidate: SysWOW64 paths give the System32 path.
		/// </summary>
		public static string ReverseWow64RedirectCandidate (string path)
		{
			string syswow64 = GetSysWow64Path ();
			return IsAtOrBelow (path, syswow64) ? Replace (path, syswow64, GetSystem32Path ()) : path;
		}

		/// <summary>
		/// Rewrites a path at or below System32 to the SysWOW64 path a 32-bit process really
		/// reaches; returns false, leaving path as it is, for any other path.
		/// </summary>
		public static bool Wow64Redirect (ref string path)
		{
			string redirected = Wow64RedirectCandidate (path);
			if (ReferenceEquals (redirected, path)) {
				return false;
			}
			path = redirected;
			return true;
		}

		/// <summary>
		/// Rewrites a path at or below the Sysnative alias to the System32 path it names; returns
		/// false for any other path.
		/// </summary>
		public static bool ResolveSysnative (ref string path)
		{
			string sysnative = GetSysnativePath ();
			if (!IsAtOrBelow (path, sysnative)) {
				return false;
			}
			path = Replace (path, sysnative, GetSystem32Path ());
			return true;
		}

		#endregion
	}
}
