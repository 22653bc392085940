/*
 * Creates, lists and extracts 7-Zip archives through exports of ST_7z.dll. St7z binds one archive
 * path at construction and passes it to every native call. Each method catches exceptions, records
 * a message in ExceptionMessage, and reports failure either as false or as a nonzero HRESULT.
 * ListPackedFiles decodes the native listing buffer into St7zFileInfo records, and GetPaths
 * reduces such a list to the distinct folders it names.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework.Win
{
	/// <summary>
	/// Class representing a 7zip archived file/folder info
	/// </summary>
	[StructLayout (LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct St7zFileInfo
	{
		/// <summary>
		/// Byte layout read by the constructor: offsets 0 and 4 hold the 32-bit size and
		/// attributes, 8 and 16 the 64-bit sizes, 24, 32 and 40 the three file times, and the name
		/// starts at 48.
		/// </summary>
		public UInt32 entrySize;
		public FileAttributes attrib;
		public UInt64 fileSize;
		public UInt64 packedSize;
		public DateTime cTime;
		public DateTime aTime;
		public DateTime mTime;
		public string filename;

		/// <summary>
		/// entrySize covers the whole record, so the name is entrySize - 48 bytes of UTF-16; e.g.
		/// entrySize 72 gives 24 bytes, 12 characters. FromFileTime converts to local time and
		/// throws on a time out of range.
		/// </summary>
		public St7zFileInfo (byte[] b, int offset)
		{
			entrySize = BitConverter.ToUInt32 (b, offset);
			attrib = (FileAttributes)BitConverter.ToUInt32 (b, offset + 4);
			fileSize = BitConverter.ToUInt64 (b, offset + 8);
			packedSize = BitConverter.ToUInt64 (b, offset + 16);
			cTime = DateTime.FromFileTime (BitConverter.ToInt64 (b, offset + 24));
			aTime = DateTime.FromFileTime (BitConverter.ToInt64 (b, offset + 32));
			mTime = DateTime.FromFileTime (BitConverter.ToInt64 (b, offset + 40));
			var encoding = new UnicodeEncoding ();
			filename = encoding.GetString (b, offset + 48, (int)(entrySize - 48));
			// new char[1] holds a single '\0', so only trailing NUL padding is removed.
			filename = filename.TrimEnd (new char[1]);
		}
	}

	/// <summary>
	/// Provides calling methods for St7z dll
	/// </summary>
	public class St7z
	{
		[UnmanagedFunctionPointer (CallingConvention.StdCall)]
		public delegate bool ProgressCallbackFn (UInt64 pos, UInt64 range);

		private string m_archive;
		/// <summary>
		/// Holds the message from the most recent failure; successful calls leave it unchanged.
		/// </summary>
		public string ExceptionMessage { get; private set; }
		public St7z (string archive_filename)
		{
			m_archive = archive_filename;
		}

		/// <summary>
		/// Returns false on a nonzero native code or on an exception, with the message cut at the
		/// first '(' by SdString.TruncateAt.
		/// </summary>
		public bool AddFile(string file_path, string file_path_in_archive = null, ProgressCallbackFn fn = null)
		{
			try
			{
				uint rc = AddFile2(m_archive, file_path, file_path_in_archive, fn);
				if(rc != 0)
				{
					ExceptionMessage = Marshal.GetExceptionForHR((int)rc).Message;
					ExceptionMessage = SdString.TruncateAt(ExceptionMessage, '(');
					return false;
				}
				return true;
			}
			catch (Exception e)
			{
				ExceptionMessage = SdString.TruncateAt(e.Message, '(');
				return false;
			}
		}

		/// <summary>
		/// Throws ArgumentException before any native call when archive names are given but their
		/// count differs from file_paths.
		/// </summary>
		public uint AddFiles(string[] file_paths, string[] file_paths_in_archive, ProgressCallbackFn fn = null)
		{
			if(file_paths_in_archive != null)
			{
				if (file_paths.Length != file_paths_in_archive.Length)
					throw new ArgumentException("If file_paths_in_archive is provided, it must be the same length as file_paths.", "file_paths_in_archive");
			}

			try
			{
				// On an exception this returns the exception's HRESULT, a nonzero value, and
				// ExceptionMessage holds the details of the failure.
				return AddFiles2(m_archive, file_paths, file_paths_in_archive, (uint)file_paths.Length, fn);
			}
			catch (Exception e)
			{
				ExceptionMessage = "AddFiles exception: " + e.ToString();
				return (uint)Marshal.GetHRForException(e);
			}
		}

		public uint AddDirectoryTree(string dir_path, string dir_path_in_archive, ProgressCallbackFn fn = null)
		{
			try
			{
				return AddDirectoryTree2(m_archive, dir_path, dir_path_in_archive, fn);
			}
			catch (Exception e)
			{
				ExceptionMessage = "AddDirectoryTree exception: " + e.ToString();
				return (uint)Marshal.GetHRForException(e);
			}
		}

		/// <summary>
		/// Uses two calls: the first, with no buffer and size 0, is expected to return 0xEA and
		/// report the needed size, and the second fills a buffer of that size. Returns true only
		/// when at least one entry was decoded, so any other first return code or an empty listing
		/// gives false.
		/// </summary>
		public bool ListPackedFiles(out List<St7zFileInfo> items)
		{
			items = new List<St7zFileInfo>();
			try
			{
				int buffer_size = 0;
				int rc = ListPackedFiles(m_archive, null, ref buffer_size);
				if(rc == 0xEA) // same as Windows API errcode for insufficient buffer size
				{
					byte[] b = new byte[buffer_size];
					rc = ListPackedFiles(m_archive, b, ref buffer_size);
					if (rc == 0)
					{
						// Records have variable length and are walked by each entrySize; e.g.
						// records of 72 and 96 bytes move i from 0 to 72 to 168.
						for(int i=0; i < buffer_size; )
						{
							var info = new St7zFileInfo(b, i);
							// This check also keeps a size of zero from stalling the loop at the
							// same offset.
							if (info.entrySize <= 48) // shouldn't never happen
							{
								items.Clear();
								return false;
							}
							items.Add(info);
							i += (int)info.entrySize;
						}
					}
				}
				if (items.Count > 0)
					return true;
			}
			catch (Exception e)
			{
				ExceptionMessage = "ListPackedFiles exception: " + e.ToString();
			}
			return false;
		}

		/// <summary>
		/// A nonzero code is turned into an exception by ThrowExceptionForHR, so both failure paths
		/// share the catch that sets ExceptionMessage.
		/// </summary>
		public bool ExtractFile(string file_path_in_archive, string destination_file_path, ProgressCallbackFn fn = null)
		{
			try
			{
				uint rc = ExtractFile2(m_archive, file_path_in_archive, destination_file_path, fn);
				if (rc != 0)
					Marshal.ThrowExceptionForHR((int)rc);
				return true;
			}
			catch (Exception e)
			{
				ExceptionMessage = SdString.TruncateAt(e.Message, '(');
				return false;
			}
		}

		/// <summary>
		/// Maps each directory entry to its own name and each file to its parent folder, sorts them
		/// ignoring case, and keeps one path per case-insensitive run; e.g. directory cfg and files
		/// logs\x.txt and logs\y.txt give cfg and logs.
		/// </summary>
		public static List<string> GetPaths(List<St7zFileInfo> file_list)
		{
			string[] filenames = new string[file_list.Count];
			int n = 0;
			foreach (var entry in file_list)
			{
				if ((entry.attrib & FileAttributes.Directory) == FileAttributes.Directory)
					filenames[n] = entry.filename;
				else
					filenames[n] = Path.GetDirectoryName(entry.filename);
				n++;
			}
			Array.Sort(filenames, (a, b) => { return a.ToLowerInvariant().CompareTo(b.ToLowerInvariant()); });
			var results = new List<string>();
			string lastpath = null;
			foreach (string path in filenames)
			{
				if (path.ToLowerInvariant() != lastpath)
				{
					lastpath = path.ToLowerInvariant();
					results.Add(path);
				}
			}
			return results;
		}

		#region St7z.dll entry point bindings
		/// <summary>
		/// Every text parameter in these bindings is marshaled as a UTF-16 wide string.
		/// </summary>
		[DllImport ("ST_7z.dll", CharSet = CharSet.Unicode)]
		private static extern UInt32 ExtractFile2 (string archive_path, string file_path_in_archive, string destination_file_path, ProgressCallbackFn progress);

		[DllImport ("ST_7z.dll", CharSet = CharSet.Unicode)]
		private static extern int ListPackedFiles (string archive_path, byte[] buffer, ref int buffer_size);

		[DllImport ("ST_7z.dll", CharSet = CharSet.Unicode)]
		private static extern UInt32 AddFile2 (string archive_path, string file_path, string file_path_in_archive, ProgressCallbackFn progress);

		[DllImport ("ST_7z.dll", CharSet = CharSet.Unicode)]
		private static extern UInt32 AddFiles2 (string archive_path,
			[MarshalAs (UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] file_paths,
			[MarshalAs (UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] file_paths_in_archive,
			UInt32 n_files, ProgressCallbackFn progress);

		[DllImport ("ST_7z.dll", CharSet = CharSet.Unicode)]
		private static extern UInt32 AddDirectoryTree2 (string archive_path, string dir_path, string dir_path_in_archive, ProgressCallbackFn progress);

		[DllImport ("ST_7z.dll")]
		private static extern long GetMyThreadId();

		[DllImport ("ST_7z.dll")]
		private static extern bool Cancel(long thread_id);
		#endregion
	}
}
