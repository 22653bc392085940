using System;
using System.IO;

using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Framework.WinApi;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// What the file system reported for one path: the find data of an existing file or
	/// directory, or the error that kept it from being found.
	/// </summary>
	public class FsData
	{
		internal FsData (FileSystem.WIN32_FIND_DATA data)
		{
			Data = data;
			Exists = true;
			Error = WinError.ERROR_SUCCESS;
		}

		internal FsData (WinError error)
		{
			Data = new FileSystem.WIN32_FIND_DATA ();
			Exists = false;
			Error = error;
		}

		/// <summary>
		/// The find data; all zero when the path does not exist.
		/// </summary>
		public FileSystem.WIN32_FIND_DATA Data { get; private set; }

		public bool Exists { get; private set; }

		/// <summary>
		/// ERROR_SUCCESS when the path exists, otherwise the reason it was not found.
		/// </summary>
		public WinError Error { get; private set; }

		public bool IsDirectory
		{
			get { return Exists && (Data.dwFileAttributes & FileAttributes.Directory) == FileAttributes.Directory; }
		}

		public bool IsFile
		{
			get { return Exists && !IsDirectory; }
		}

		public ulong Size
		{
			get { return SdConvertWin.MakeUlong (Data.nFileSizeHigh, Data.nFileSizeLow); }
		}

		/// <summary>
		/// True when both describe the same file system object, judged by attributes, size and
		/// creation and write times; used to tell a Wow64-redirected path from its native one.
		/// </summary>
		public bool IsSameAs (FsData other)
		{
			if (other == null || !Exists || !other.Exists) {
				return false;
			}
			return Data.dwFileAttributes == other.Data.dwFileAttributes
				&& Data.nFileSizeHigh == other.Data.nFileSizeHigh
				&& Data.nFileSizeLow == other.Data.nFileSizeLow
				&& Data.ftCreationTime.dwHighDateTime == other.Data.ftCreationTime.dwHighDateTime
				&& Data.ftCreationTime.dwLowDateTime == other.Data.ftCreationTime.dwLowDateTime
				&& Data.ftLastWriteTime.dwHighDateTime == other.Data.ftLastWriteTime.dwHighDateTime
				&& Data.ftLastWriteTime.dwLowDateTime == other.Data.ftLastWriteTime.dwLowDateTime;
		}
	}
}
