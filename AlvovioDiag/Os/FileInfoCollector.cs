using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Security.Cryptography;
using Microsoft.Win32.SafeHandles;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Framework.WinApi;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Class that handles the directory and file enumeration
	/// </summary>
	public class FileInfoCollector
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="db">An open database.</param>
		public FileInfoCollector (Db db)
		{
			_db = db;
			GetFileContent = null;
			CollectOnlyExecutables = false;
			DisplayProgress = false;
			BackgroundWorker = null;
			if (_db == null) {
				throw new ArgumentNullException ("cmd.Db");
			}
		}


		static object files_zip_lock = new object ();

		private Db _db;
		private CacheTable<string, string> _dir_cache = new CacheTable<string, string> (50);
		private CacheTable<long, string> _dir_uid_cache = new CacheTable<long, string> (50);

		#region Collect Apis

		/// <summary>
		/// Determines whether a file at the given path exists.
		/// </summary>
		public static bool DoesFileExist (string file_path, SystemView view)
		{
			if (String.IsNullOrEmpty (file_path)) {
				return false;
			}

			FsData info;
			GetCanonicalFilePath (file_path, out info, view.Is64Bit());
			if (info == null || !info.Exists) {
				return false;
			}

			return true;
		}

		/// <summary> Collects the file information at a particular path.
		/// 
		/// </summary>
		/// <param name="db">An open Db object, attached to the database to store the file quad in.</param>
		/// <param name="file_path">The path of a desired file, relative to the current view.</param>
		/// <param name="view">The system view (x86 or x64) in which the path should be resolved.</param>
		/// <returns>The UID of the collected file on success, otherwise 0.</returns>
		/// <exception cref='CollectionFailure'>
		/// If an exception occurred collecting the file (e.g. Access denied), if we anticipated the 
		/// opportunity to recover.  On unexpected exceptions, these are allowed through.
		/// If the exception isfatal, then ScriptInterruptedException is thrown.
		/// </exception>
		public static long CollectFileInfo (Db db, string file_path, SystemView view)
		{
			FileInfoCollector FileInfoCollector = new FileInfoCollector (db);
			return FileInfoCollector.CollectFileInfo (file_path, view);
		}


		/// <summary> Collects the file information at a particular path (see CollectFileInfo(Db db, string file_path)).
		/// 
		/// </summary>
		/// <param name="file_path">The path of a desired file, relative to the current view.</param>
		/// <param name="view">The system view (x86 or x64) in which the path should be resolved.</param>
		/// <returns>The UID of the collected file on success, otherwise 0.</returns>
		/// <exception cref='CollectionFailure'>
		/// If an exception occurred collecting the file (e.g. Access denied), if we anticipated the 
		/// opportunity to recover.  On unexpected exceptions, these are allowed through.
		/// If the exception isfatal, then ScriptInterruptedException is thrown.
		/// </exception>
		public long CollectFileInfo (string file_path, SystemView view)
		{
			if (String.IsNullOrEmpty (file_path)) {
				return 0;
			}
			return CollectFileInfo (file_path, view.Is64Bit());
		}
		
		
		/// <summary> Collects the file hash (MD5) of one file (the unique id of which is 'uid').
		/// 
		/// </summary>
		/// <param name="path">The path of a desired file, relative to the current view.</param>
		/// <param name="hash_type">The hash type that will be used.</param>
		/// <param name="view">The system view (x86 or x64) in which the path should be resolved.</param>
		/// <returns>The UID of the collected file on success, otherwise 0.</returns>
		/// <exception cref='CollectionFailure'>
		/// If an exception occurred collecting the file (e.g. Access denied), if we anticipated the 
		/// opportunity to recover.  On unexpected exceptions, these are allowed through.
		/// If the exception is fatal, then ScriptInterruptedException is thrown.
		/// </exception>
		public long CollectFileHash (string path, HashType hash_type, SystemView view)
		{
			long uid = CollectFileInfo(path, view);
			if (uid == 0) {
				return 0;
			}

			// The hash is computed only when the column is empty, so a stored hash is never
			// recomputed.
			if (!WasHashCollected(uid, hash_type)) {
				byte [] md5 = ComputeFileHash(path, hash_type, view.Is64Bit());
				if (md5 != null) {
					UpdateFileHash(uid, hash_type, md5);
				}
			}
			return uid;
		}

		public void CollectFileHash(FileInfo file, HashType hash_type)
		{
			//No Need to Calculate Hashes if already cooked.
			if (!WasHashCollected(file.UID,hash_type))
			//Always Calculate Hashes for 64bit
			{
				// The hash is always read through the x64 view of the stored native path.
				byte [] hash = ComputeFileHash(file.NativePath,hash_type, SystemView.x64.Is64Bit());
				if(hash != null)
					UpdateFileHash(file.UID, hash_type, hash);
			}
		}

		private bool WasHashCollected(long uid, HashType hash_type)
		{
			Sql<FsFiles> sql = new Sql<FsFiles>(_db);

			switch (hash_type)
			{
			case HashType.MD5:
				sql.AddField(FsFiles.MD5_LTH);
				break;
			case HashType.SHA1:
				sql.AddField(FsFiles.SHA1_LTH);
				break;
			case HashType.SHA256:
				sql.AddField(FsFiles.SHA256_LTH);
				break;
			}
			sql.Where.And(FsFiles.UID, SqlWhere.Operator.EQ, uid);
			try 
			{
				// An empty or null column, or a database error, counts as not collected.
				return String.IsNullOrEmpty(sql.ExecuteScalar<String>()) ? false : true;
			} catch (DbException) 
			{
			}
			return false;

		}

		public SigStatusType CollectFileValidSig(FileInfo file)
		{
			SigStatusType rv = SigStatusType.Unknown;
			try 
			{
				Sql<FsFiles> rsql = new Sql<FsFiles>(_db);

				rsql.AddField(FsFiles.SigStatusI);
				rsql.Where.And(FsFiles.UID, SqlWhere.Operator.EQ, file.UID);
				rv = rsql.ExecuteScalar<SigStatusType>();

				// Only Unknown triggers verification, so a stored result is reused. A failed
				// signature check is stored as its result and is not retried.
				if (rv == SigStatusType.Unknown)
				{
					rv = VerifySig.CheckFile(file.NativePath);

					Sql<FsFiles> sql = new Sql<FsFiles>(_db);
					sql.Where.And(FsFiles.UID, SqlWhere.Operator.EQ, file.UID);

					sql.AddField(FsFiles.SigStatusI, (int)rv);
					sql.Update(DbException.Throw.Yes);
				}
			}
			catch (DbException) {}

			return rv;
		}

		public void UpdateCollectFile(long uid, string md5, string sha256, SigStatusType sigStatus)
		{
			try
			{
				Sql<FsFiles> sql = new Sql<FsFiles>(_db);
				sql.Where.And(FsFiles.UID, SqlWhere.Operator.EQ, uid);

				sql.AddField(FsFiles.MD5_LTH, md5);
				sql.AddField(FsFiles.SHA256_LTH, sha256);
				sql.AddField(FsFiles.SigStatusI, (int)sigStatus);
				sql.Update(DbException.Throw.Yes);
			}
			catch (DbException) {}
		}

		/// <summary> Collects the file information (security descriptor), if the path exists.
		/// 
		/// </summary>
		/// <param name="file_path">The path of a desired file, relative to the current view.</param>
		/// <param name="view">The system view (x86 or x64) in which the path should be resolved.</param>
		/// <returns>The file UID of the file, if the path succeeded resolving.</returns>
		/// <exception cref='CollectionFailure'>
		/// If an exception occurred collecting the file (e.g. Access denied), if we anticipated the 
		/// opportunity to recover.  On unexpected exceptions, these are allowed through.
		/// If the exception is fatal, then ScriptInterruptedException is thrown.
		/// </exception>
		public long CollectFilePermissions (string file_path, SystemView view)
		{
			long uid = CollectFileInfo(file_path, view);
			if (uid != 0) {
				FileSecurityDescriptor.Collect(_db, uid, file_path, view.Is64Bit());
			}

			return uid;
		}

		public long CollectFileContents (string file_path, SystemView view, FsFiles.FormatType format = 0, uint size_limit = Int32.MaxValue, SizeExceededAction action_if_exceeded = SizeExceededAction.Head)
		{
			if (String.IsNullOrEmpty (file_path)) {
				return 0;
			}

			return CollectFileInfo (file_path, view.Is64Bit(), format, size_limit, action_if_exceeded);
		}

		public bool CollectFileContents (long file_uid, FsFiles.FormatType format = 0, uint size_limit = Int32.MaxValue, SizeExceededAction action_if_exceeded = SizeExceededAction.Head)
		{
			FileInfo file = FileInfo.Lookup(_db, file_uid);
			if(file == null)
			{
				return false;
			}
			FsData info;
			if(!LongPath.GetFileInfo(file.NativePath, out info, _is_64bit_os))
			{
				return false;
			}
			// With Discard, a file over size_limit is skipped entirely. Head and Tail read a
			// truncated part instead.
			if(action_if_exceeded != SizeExceededAction.Discard || info.Size <= size_limit)
			{
				try
				{
					FileInfo.ContentPart new_part;
					byte [] contents = ReadFileContents(file.NativePath, info, size_limit, action_if_exceeded, out new_part);
					// ContentsID 0 means no blob is stored yet, so a new one is inserted.
					// Otherwise the new read is weighed against the existing blob.
					if(file.ContentsID == 0)
					{
						long blob_id=Blob.InsertBlob (_db, contents);
						UpdateFileInfo(file_uid, blob_id, new_part);
						return true;
					}
					else
					{
						// Only Identical, OldIsSuperior, NewIsSuperior and ShouldCombine are
						// handled here. Incompatible falls out of the switch and the method
						// returns false.
						switch(CompareContentParts(file, new_part, (uint)contents.Length, (ulong)info.Size))
						{
						case ContentPartComparison.Identical:
							return true;
						case ContentPartComparison.OldIsSuperior:
							return true;
						case ContentPartComparison.NewIsSuperior:
							if(Blob.UpdateBlob(_db, file.ContentsID, contents))
							{
								UpdateFileInfo(file_uid, file.ContentsID, new_part);
								return true;
							}
							else
							{
								return false;
							}
						case ContentPartComparison.ShouldCombine:
							// Merging rereads the whole file from the start with no size cap
							// instead of splicing head and tail. The blob is therefore replaced by
							// the full contents and marked All.
							contents = ReadFileContents(file.NativePath, info, Int32.MaxValue, SizeExceededAction.Head, out new_part);
							if (Blob.UpdateBlob(_db, file.ContentsID, contents)) 
							{
								UpdateFileInfo(file_uid, file.ContentsID, new_part);
								return true;
							}
							return false;
						}
					}
				}
				catch (Win32Exception)
				{
				}				
			}
			return false;
		}

		public CollectionResult CollectWholeFile (out long uid, string file_path, SystemView view, byte [] initial_data)
		{
			return CollectWholeFile (out uid, file_path, view, null, CreateInitialDataExaminer(initial_data));
		}

		public CollectionResult CollectWholeFile (out long uid, string file_path, SystemView view, string directory_in_archive, byte [] initial_data)
		{
			return CollectWholeFile (out uid, file_path, view, directory_in_archive, CreateInitialDataExaminer(initial_data));
		}

		public CollectionResult CollectWholeFile (out long uid, string file_path, SystemView view, FileExaminerFn filter)
		{
			return CollectWholeFile (out uid, file_path, view, null, filter);
		}

		/// <summary>
		/// Copies a collected file to C:\Extract.  If 'directory_in_archive' is not null, then the file
		/// inside the Zip goes under C:\Extract\Directory_In_Archive.
		/// </summary>
		/// <returns>
		/// 'uid' is set to the uid of the file.
		/// rv == ContentsCollected, means we copied contents into the Zip.
		/// rv == ContentsDidNotMatch, means a filter was specified and the file did not match the filter, no error.
		/// rv == ErrorCollecting, means an error occurred trying to collect the contents.
		/// </returns>
		public CollectionResult CollectWholeFile (out long uid, string file_path, SystemView view, string directory_in_archive = null, FileExaminerFn filter = null)
		{
			if (String.IsNullOrEmpty (file_path)) {
				uid = 0;
				return CollectionResult.ErrorCollecting;
			}
			uid = CollectFileInfo(file_path, view);
			if (uid != 0) {
				return CollectWholeFile (uid, directory_in_archive, filter);
			}
			return CollectionResult.ErrorCollecting;
		}

		/// <summary>
		/// Copies a collected file to C:\Extract.  
		/// </summary>
		/// <returns>
		/// rv == ContentsCollected, means we copied contents into the Zip.
		/// rv == ContentsDidNotMatch, means a filter was specified and the file did not match the filter, no error.
		/// rv == ErrorCollecting, means an error occurred trying to collect the contents.
		/// </returns>
		public CollectionResult CollectWholeFile (long uid, byte [] initial_data)
		{
			return CollectWholeFile (uid, null, CreateInitialDataExaminer(initial_data));
		}

		public CollectionResult CollectWholeFile (long uid, string directory_in_archive, byte [] initial_data)
		{
			return CollectWholeFile (uid, directory_in_archive, CreateInitialDataExaminer(initial_data));
		}

		public CollectionResult CollectWholeFile (long uid, FileExaminerFn filter = null)
		{
			return CollectWholeFile (uid, null, filter);
		}

		/// <summary>
		/// Copies a collected file to C:\Extract.  If 'directory_in_archive' is not null, then the file
		/// inside the Zip goes under C:\Extract\Directory_In_Archive.
		/// </summary>
		/// <returns>
		/// rv == ContentsCollected, means we copied contents into the Zip.
		/// rv == ContentsDidNotMatch, means a filter was specified and the file did not match the filter, no error.
		/// rv == ErrorCollecting, means an error occurred trying to collect the contents.
		/// </returns>
		public CollectionResult CollectWholeFile (long uid, string directory_in_archive, FileExaminerFn filter)
		{
			FileInfo file = FileInfo.Lookup (_db, uid);
			if (file != null && FileIsAccepted(file, filter)) {
				if (DisplayProgress) {
					App.Current.ProgressSubItem.Increment(file.NativePath);
				}
				bool was_added = false;

				string path_in_zip = BuildPathInZip(directory_in_archive, file.NativePath);
				// The archive file is shared by every instance through the static lock, so adds
				// are serialized.
				lock (files_zip_lock) {
					try {
						string files_zip_path = GetFilesZipPath();
						St7z zip = new St7z (files_zip_path);

						if (zip.AddFile (file.NativePath, path_in_zip, null)) {
							was_added = true;
						}
					} catch (Exception) {
						return CollectionResult.ErrorCollecting;
					}
				}

				if (was_added) {
					// The map row is written only after a successful add, so every map entry
					// points to data inside the archive.
					AddFileMap (uid, path_in_zip);
					return CollectionResult.ContentsCollected;
				}
			}

			// A missing row, an empty native path, a rejected filter and a file the archive
			// declined all return ContentsDidNotMatch.
			return CollectionResult.ContentsDidNotMatch;
		}

		/// <summary> 
		/// Collect all file information in directory, but not subdirectories
		/// 
		/// This function should operates on a canonical path only.  This means
		/// it has already been filtered through GetCanonicalDirectoryPath
		/// </summary>
		/// <param name="directory_path">The path of a directory, relative to the current view.</param>
		/// <param name="view">The system view (x86 or x64) in which the path should be resolved.</param>
		/// <exception cref='CollectionFailure'>
		/// If an exception occurred collecting the file (e.g. Access denied), if we anticipated the 
		/// opportunity to recover.  On unexpected exceptions, these are allowed through.
		/// If the exception is fatal, then ScriptInterruptedException is thrown.
		/// </exception>
		public long CollectAllFilesInDirectory (string directory_path, SystemView view)
		{
			if (String.IsNullOrEmpty (directory_path)) {
				return 0;
			}

			// Build up all the outputs
			List<string> child_directories = new List<string>();
			// child_directories is filled by GetFileList, which clears the list first.
			List<string> file_list = GetFileList (directory_path + "\\*", view.Is64Bit(), child_directories);

			foreach (string path in file_list) {
				// Cancellation stops enumeration early, but the directory is still marked
				// enumerated below.
				if (BackgroundWorker != null && BackgroundWorker.CancellationPending) {
					break;
				}

				CollectFileInfo(path, view);
			}
			foreach (string path in child_directories)
			{
				if (BackgroundWorker != null && BackgroundWorker.CancellationPending) {
					break;
				}
				CollectDirectoryInfo(path, view);
				
			}
			// Directory has been completely enumerated, so mark it.
			return MarkDirectoryEnumerated(CollectDirectoryInfo(directory_path, view));
		}

		public long CollectDirectoryTree (string directory_path, SystemView view)
		{
			if (String.IsNullOrEmpty (directory_path)) {
				return 0;
			}

			// Build up all the outputs
			List <string> child_directories = new List<string>();
			List <string> file_list = GetFileList (directory_path + "\\*", view.Is64Bit(), child_directories);

			foreach (string path in file_list) {
				CollectFileInfo(path, view);
			}

			foreach (string path in child_directories)
			{
				// Recursion follows every subdirectory with no cancellation check or depth limit.
				CollectDirectoryTree(path, view);
			}
			return MarkDirectoryEnumerated(CollectDirectoryInfo(directory_path, view));
		}

		/// <summary> 
		/// Collect all file information in a given directory, which match the given file
		/// specification (e.g. *.INF).
		/// 
		/// This function should operates on a canonical path only.  This means
		/// it has already been filtered through GetCanonicalDirectoryPath
		/// </summary>
		/// <param name="wildcard_expr">The file specification (\Dir\Foo\*.INF).</param>
		/// <param name="view">The system view (x86 or x64) in which the path should be resolved.</param>
		/// <returns>A list of all the files successfully added to the DB.</returns>
		/// <exception cref='CollectionFailure'>
		/// If an exception occurred collecting the file (e.g. Access denied), if we anticipated the 
		/// opportunity to recover.  On unexpected exceptions, these are allowed through.
		/// If the exception is fatal, then ScriptInterruptedException is thrown.
		/// </exception>
		public List<long> CollectFilesInfo (string wildcard_expr, SystemView view)
		{
			List<long> rv = new List<long>();
			if (String.IsNullOrEmpty (wildcard_expr)) {
				return rv;
			}
			List<string> file_list = GetFileList (wildcard_expr, view.Is64Bit(), null);
			foreach (string path in file_list) {
				rv.Add (CollectFileInfo (path, view));
			}
			return rv;
		}

		/// <summary> 
		/// Collect all matching file information in a given directory and below.  So this API
		/// is recursive (i.e. C:\Windows\*.INF would include C:\Windows\INF\zfilegen.inf)
		/// 
		/// </summary>
		/// <param name="directory">The path of a directory, relative to the current view.</param>
		/// <param name="view">The system view (x86 or x64) in which the path should be resolved.</param>
		/// <returns>A list of all the files successfully added to the DB.</returns>
		/// <exception cref='CollectionFailure'>
		/// If an exception occurred collecting the file (e.g. Access denied), if we anticipated the 
		/// opportunity to recover.  On unexpected exceptions, these are allowed through.
		/// If the exception is fatal, then ScriptInterruptedException is thrown.
		/// </exception>
		public List<long> CollectFilesInfo (string directory, string wildcard_expr, SystemView view)
		{
			List<long> rv = new List<long>();
			if (String.IsNullOrEmpty (wildcard_expr)) {
				return rv;
			}

			List<long> subdir_files;
			// Subdirectory matches are added to the result before the files of this directory.
			List<string> subdirs = GetSubdirectoryList (directory, view.Is64Bit());
			foreach (string subdir in subdirs) {
				subdir_files = CollectFilesInfo (subdir, wildcard_expr, view);
				foreach (long uid in subdir_files) {
					rv.Add (uid);
				}
			}

			List<string> file_list = GetFileList (directory + "\\" + wildcard_expr, view.Is64Bit(), null);
			foreach (string path in file_list) {
				rv.Add (CollectFileInfo (path, view));
			}
			return rv;
		}

		/// <summary> 
		/// Collect all matching file information in a given directory and below.  So this API
		/// is recursive (i.e. C:\Windows\*.INF would include C:\Windows\INF\zfilegen.inf)
		/// 
		/// </summary>
		/// <param name="directory">The path of a directory, relative to the current view.</param>
		/// <param name="view">The system view (x86 or x64) in which the path should be resolved.</param>
		/// <returns>A list of all the files successfully added to the DB.</returns>
		/// <exception cref='CollectionFailure'>
		/// If an exception occurred collecting the file (e.g. Access denied), if we anticipated the 
		/// opportunity to recover.  On unexpected exceptions, these are allowed through.
		/// If the exception is fatal, then ScriptInterruptedException is thrown.
		/// </exception>
		public List<long> CollectFilesInfo (string directory, string wildcard_expr, string exclude_subdir, SystemView view)
		{
			List<long> rv = new List<long>();
			if (String.IsNullOrEmpty (wildcard_expr)) {
				return rv;
			}

			string this_subdir;
			List<string> subdirs = GetSubdirectoryList (directory, view.Is64Bit());
			foreach (string subdir in subdirs) {
				this_subdir = LongPath.GetFilename (subdir);
				// Only the leaf name is compared, case-insensitively, so a matching subdirectory
				// is skipped at every depth.
				if (!this_subdir.Equals (exclude_subdir, StringComparison.InvariantCultureIgnoreCase)) {
					List<long> subdir_files = CollectFilesInfo (subdir, wildcard_expr, exclude_subdir, view);
					foreach (long uid in subdir_files) {
						rv.Add (uid);
					}
				}
			}

			List<string> file_list = GetFileList (directory + "\\" + wildcard_expr, view.Is64Bit(), null);
			foreach (string path in file_list) {
				rv.Add (CollectFileInfo (path, view));
			}
			return rv;
		}

		public long CollectFileInfo (string path, out long uid_wow64)
		{
			// The x86 view is always collected. The native x64 view is added on a 64-bit OS, and
			// on a 32-bit OS both outputs hold the same UID.
			uid_wow64 = CollectFileInfo (path, SystemView.x86);
			if (_is_64bit_os) {
				return CollectFileInfo (path, SystemView.x64);
			}
			return uid_wow64;
		}

		/// <summary> Collect file info (no contents) using whatever view is native.
		/// 
		/// </summary>
		public void CollectFileInfo (string path)
		{
			long dummy;
			CollectFileInfo (path, out dummy);
		}

		/// <summary> Collects all file information (no contents) using views that are x86 and/or native, depending
		/// on OS bitness.
		/// 
		/// </summary>
		public void CollectFilesInfo (string wildcard_expr)
		{
			CollectFilesInfo (wildcard_expr, SystemView.x86);
			if (App.Current.Architecture == Framework.SdOs.OsArchitecture.X64) {
				CollectFilesInfo (wildcard_expr, SystemView.x64);
			}
		}

		/// <summary> Collects all file information, but not subdirectories, using views 
		/// that are x86 and/or x64, depending on OS bitness.
		/// 
		/// </summary>
		public void CollectAllFilesInDirectory (string path)
		{
			CollectAllFilesInDirectory (path, SystemView.x86);
			if (App.Current.Architecture == Framework.SdOs.OsArchitecture.X64) {
				CollectAllFilesInDirectory (path, SystemView.x64);
			}
		}

		/// <summary> Collect all file information in directory, and its child directories all the way down
		/// to the leaves (a complete tree).
		/// </summary>
		public void CollectDirectoryTree (string path)
		{
			CollectDirectoryTree (path, SystemView.x86);
			if (App.Current.Architecture == Framework.SdOs.OsArchitecture.X64) {
				CollectDirectoryTree (path, SystemView.x64);
			}
		}

		/// <summary> Collect the directory structure information, although not any files inside, in the given view.
		/// 
		/// </summary>
		/// <param name="directory_path">The path of a directory, relative to the current view.</param>
		/// <param name="view">The system view (x86 or x64) in which the path should be resolved.</param>
		/// <returns>The UID of the desired directory on success, 0 on failure.</returns>
		public long CollectDirectoryInfo (string directory_path, SystemView view)
		{
			if (String.IsNullOrEmpty (directory_path)) {
				return 0;
			}
			return CollectDirectoryInfo (directory_path, view.Is64Bit());
		}


		/// <summary> Collect some directory statistics, such as size, and the number of files inside,
		/// </summary>
		/// <param name="directory_path">The path of a directory, relative to the current view.</param>
		/// <param name="view">The system view (x86 or x64) in which the path should be resolved.</param>
		/// <param name="recursive">If true, collect recursive statistics for the directory</param>
		/// <returns>The UID of the desired directory on success, 0 on failure..</returns>
		public long CollectDirectoryStats (string directory_path, SystemView view, bool recursive)
		{
			if (String.IsNullOrEmpty (directory_path)) {
				return 0;
			}
			return CollectDirectoryStats (directory_path, view.Is64Bit(), recursive);
		}

		/// <summary> Collects the directory information at a particular path (and its Wow64Redirection partner
		/// if this is a 64-bit OS).
		/// 
		/// </summary>
		/// <param name="path">The path of a directory, relative to the current view.</param>
		/// <param name="uid_wow64">The UID of an additional directory, if this is a 64-bit OS.</param>
		/// <returns>The UID of the desired directory on success, 0 on failure.</returns>
		public long CollectDirectoryInfo (string path, out long uid_wow64)
		{
			uid_wow64 = CollectDirectoryInfo (path, SystemView.x86);
			if (_is_64bit_os) {
				return CollectDirectoryInfo (path, SystemView.x64);
			}
			return uid_wow64;
		}

		/// <summary> Collects the directory information at a particular path.
		/// 
		/// </summary>
		/// <param name="path">The path of a directory, relative to the current view.</param>
		public void CollectDirectoryInfo (string path)
		{
			long dummy;
			CollectDirectoryInfo (path, out dummy);
		}

		/// <summary> Collect file info and security descriptor for a directory.
		/// 
		/// </summary>
		/// <param name="dir_path">The path of a directory, relative to the current view.</param>
		/// <param name="view">The system view (x86 or x64) in which the path should be resolved.</param>
		/// <returns>The UID of the desired directory on success.</returns>
		/// <exception cref='CollectionFailure'>
		/// If an exception occurred collecting the file (e.g. Access denied), if we anticipated the 
		/// opportunity to recover.  On unexpected exceptions, these are allowed through.
		/// If the exception is fatal, then ScriptInterruptedException is thrown.
		/// </exception>
		public long CollectDirectoryPermissions (string dir_path, SystemView view)
		{
			long uid = CollectDirectoryInfo(dir_path, view);
			if (uid != 0) {
				DirectorySecurityDescriptor.Collect(_db, uid, dir_path, view.Is64Bit());
			}

			return uid;
		}
		#endregion

		#region DB Ops

		private long MarkDirectoryEnumerated (long uid)
		{
			try {
				Sql <FsDirectories> sql = new Sql <FsDirectories> (_db);
				sql.AddField (FsDirectories.IsComplete_LTHD, true);
				sql.Where.And (FsDirectories.UID, SqlWhere.Operator.EQ, uid);
				sql.Update (DbException.Throw.Yes);
				return uid;
			}
			catch (DbException) {
			}
			return 0;
		}
		

		/// <summary>
		/// This function updates the hash values for the file in database
		/// </summary>
		private void UpdateFileHash (long uid, HashType hash_type, byte [] hash)
		{
			if (hash != null) {
				// Stored hashes are uppercase hex with no separators. Example: bytes 0A 1B become
				// "0A1B".
				string hash_hex = BitConverter.ToString (hash).Replace("-", "");

				try {
					Sql <FsFiles> sql = new Sql <FsFiles> (_db);
					sql.Where.And (FsFiles.UID, SqlWhere.Operator.EQ, uid);
					switch (hash_type) {
						case HashType.MD5:
							sql.AddField (FsFiles.MD5_LTH, hash_hex);
							break;
						case HashType.SHA1:
							sql.AddField (FsFiles.SHA1_LTH, hash_hex);
							break;
						case HashType.SHA256:
							sql.AddField (FsFiles.SHA256_LTH, hash_hex);
							break;
						default:
							throw new ArgumentException ("Invalid hash type", "hash_type");

					}
					sql.Update (DbException.Throw.Yes);
				}
				catch (DbException) {
				}
			}
		}




		private void StoreFileInfo (long uid, long parent_uid, long wow64_parent_uid, FsData data, string path, long blob_id, FsFiles.FormatType format, FileInfo.ContentPart part, WinError error_code)
		{
			FileInfo info = null;
			if (data != null) {
				WinError error = data.Error;
				// A path that resolved but is not a file, such as a directory, with no error code
				// is recorded as NotFound.
				if (data.Exists && data.IsFile) {
					info = new FileInfo (data.Data, uid, parent_uid, wow64_parent_uid, blob_id, format, part,
							FileSystem.IsFileProtected(path, _is_64bit_os), GetExecutableFileType(path, true));
					CollectFileVersion (path, uid);
				} else {
					if (!data.IsFile && error == WinError.Success) {
						error = WinError.NotFound;
					}

					info = new FileInfo (LongPath.GetFilename (path), error, uid, parent_uid, wow64_parent_uid);
				}
			}

			if (info != null) {
				try {
					info.Store (_db);
				}
				catch (DbException) {
				}
			}
		}

		private void UpdateFileInfo (long uid, long blob_id, FileInfo.ContentPart part)
		{
			try {
				Sql <FsFiles> sql = new Sql <FsFiles> (_db);

				sql.AddField (FsFiles.Contents_LTH, blob_id);
				sql.AddField (FsFiles.ContentsPart_LTHD, (Int32)part);
				sql.Where.And (FsFiles.UID, SqlWhere.Operator.EQ, uid);
				sql.Update (DbException.Throw.Yes);
			}
			catch (DbException) {
			}
		}

		private bool StoreDirectoryInfo (long uid, long parent_uid, string canonical_path)
		{
			FsData info = null;
			DirectoryInfo output = null;
			// Roots and shares cannot be queried like ordinary directories, so they are stored
			// from the path alone.
			if (LongPath.IsRootOrShare (canonical_path)) {
				output = new DirectoryInfo (uid, canonical_path);
			}
			else {
				LongPath.GetDirectoryInfo (canonical_path, out info, _is_64bit_os);
				long wow64_parent = GetWow64Parent (canonical_path, info, parent_uid);
				if (info != null) {
					if (info.Exists) {
						output = new DirectoryInfo (info, uid, parent_uid, wow64_parent, canonical_path);
					}
					else {
						output = new DirectoryInfo (info.Error, uid, parent_uid, wow64_parent, canonical_path);
					}
				}
			}
			if (output == null) {
				// This should never happen because we know from the collect files
				// operations that canonical_path is valid and exists
				return false;
			}
			else {
				try {
					output.Store (_db);
					return true;
				}
				catch (DbException) {
				}
			}
			return false;
		}
		#endregion

		#region Dirty Bit Magic

		private int _count_lookup_file_uid;
		private int _count_lookup_file_uid_hit;
		private int _count_lookup_directory_uid;
		private int _count_lookup_directory_uid_hit;
		private int _count_lookup_directory_uid_cache_hit;
		private int _count_lookup_directory_uid_cache_miss;
		private int _count_get_canonical_directory_path;
		private int _count_get_canonical_directory_path_cache_hit;
		private int _count_get_canonical_directory_path_hit;

		/// <summary> We want to lookup a file by UID, this function will keep displacing its
		/// UID hit until it finds the one that matches the passed in path.
		/// 
		/// </summary>
		private bool LookupFileUID (ref long uid, string expected_path, out FileInfo info)
		{
			_count_lookup_file_uid++;
			info = null;
			// UIDs come from a hash of the path, so two paths can map to the same value. On a
			// mismatch the next UID is probed, open-addressing style, until the path matches or an
			// empty slot is reached. An empty slot returns false with uid left pointing at it, and
			// that slot becomes the UID the caller stores under.
			while (true) {
				FileInfo lookup = FileInfo.Lookup (_db, uid);
				if (lookup == null) {
					return false;
				}
				string lookup_path = lookup.NativePath;
				if (lookup_path == null) {
					return false;
				}

				if (lookup_path == expected_path) {
					info = lookup;
					_count_lookup_file_uid_hit++;
					return true;
				}
				uid++;
			}
		}

		/// <summary> We want to lookup a directory by UID, this function will keep displacing its
		/// UID hit until it finds one that matches this path.
		/// 
		/// </summary>
		private bool LookupDirectoryUID (ref long uid, string expected_path)
		{
			_count_lookup_directory_uid++;
			// Same probing as LookupFileUID. Only confirmed uid-to-path pairs are cached, so a
			// cache entry is never a mismatch.
			while (true) {
				string lookup_path;
				lookup_path = _dir_uid_cache[uid];
				if (lookup_path == null) {
					_count_lookup_directory_uid_cache_miss++;
					lookup_path = DirectoryInfo.LookupPath (_db, uid);
				}
				else {
					_count_lookup_directory_uid_cache_hit++;
				}
				if (lookup_path == null) {
					return false;
				}
				if (lookup_path == expected_path) {
					_count_lookup_directory_uid_hit++;
					_dir_uid_cache[uid] = lookup_path;
					return true;
				}
				uid++;
			}
		}

		/// <summary> Add an item to the Files.zip-to-C:\Extract mapping file.  This file
		/// allows us to rehydrate the Zip if its a delta.  It maps from UID to the path
		/// inside the Zip (which is typically C:_Windows_ntds_ for example).
		/// 
		/// </summary>
		/// <param name="uid"></param>
		/// <param name="path_in_archive"></param>
		private bool AddFileMap (long uid, string path_in_archive)
		{
			try {
				Sql <FsFile7zMap> sql = new Sql <FsFile7zMap> (_db);
				sql.AddField (FsFile7zMap.FileUID_LTH, uid);
				sql.AddField (FsFile7zMap.PathIn7z_LTH, path_in_archive);
				sql.Insert(DbException.Throw.Yes);
				return true;
			}
			catch (DbException) {
			}
			return false;
		}
		#endregion

		#region Core Functionality

		private long CollectFileInfo(string path, bool disable_wow64, FsFiles.FormatType format = 0, uint size_limit = 0, SizeExceededAction action_if_exceeded = SizeExceededAction.Head)
		{
			// Disabling redirection only exists on 64-bit Windows. Asking for the x64 view on a
			// 32-bit OS is a caller error, not a collection failure.
			if (disable_wow64 && !_is_64bit_os)
			{
				throw new ArgumentException("APIs to disable Wow64 redirection not present in 32-bit OS.", "disable_wow64");
			}
			try
			{
				FsData file_info;
				path = GetCanonicalFilePath(path, out file_info, disable_wow64);
				string native_path;
				// Under the redirected (x86) view on a 64-bit OS, the path is rewritten to its
				// native location. File rows are then keyed by native path, so both views share
				// one row.
				if (_is_64bit_os && !disable_wow64 && GetNativePath(path, file_info, out native_path))
				{
					path = native_path;
				}

				// This is the starting slot for the probe in LookupFileUID. The final uid can be
				// larger if another path already took this value.
				long uid = SdGuid.Id(path);
				if (DisplayProgress)
				{
					App.Current.ProgressSubItem.Increment(path);
				}
				FileInfo info;
				// Both a hit and a non-collectable file skip storing. A non-collectable file still
				// returns a uid that no row holds.
				if (!LookupFileUID(ref uid, path, out info) && IsFileCollectable(path))
				{
					// Collect the parent directory
					long parent_uid = CollectCanonicalDirectoryInfo(LongPath.GetDirectory_NoPrefix(path));

					// Collect the binary blob
					long blob_id = 0;
					FileInfo.ContentPart part = FileInfo.ContentPart.None;
					WinError error_code = WinError.Success;
					byte[] file_data;

					// size_limit 0, the default for plain info collection, means no contents are
					// read.
					if (size_limit > 0 && file_info != null && file_info.Exists && file_info.IsFile)
					{
						if (action_if_exceeded != SizeExceededAction.Discard || file_info.Size <= size_limit)
						{
							try
							{

								file_data = ReadFileContents(path, file_info, size_limit, action_if_exceeded, out part);
								blob_id = Blob.InsertBlob(_db, file_data);
							}
							catch (Win32Exception e)
							{
								blob_id = 0;
								part = FileInfo.ContentPart.None;
								error_code = (WinError)e.NativeErrorCode;
							}
						}
					}

					long wow64_parent_uid = GetWow64Parent(path, file_info, parent_uid);

					StoreFileInfo(uid, parent_uid, wow64_parent_uid, file_info, path, blob_id, format, part, error_code);

				}
				else if (size_limit > 0 && file_info != null && file_info.Exists)
				{
					CollectFileContents(uid, format, size_limit, action_if_exceeded);
				}
				return uid;
			}
			catch (FileCollectorException e)
			{
				// DiagLib might move off next line, so keeping this here
				return _HandleCollectionError(e);
			}
		}

		private long CollectDirectoryInfo (string path, bool disable_wow64)
		{
			try {
				FsData file_info;
				path = GetCanonicalDirectoryPath (path, out file_info, disable_wow64);
				string native_path;

				// native_path is not used afterwards. The directory is always stored under the
				// canonical path.
				if (!GetNativePath(path, file_info, out native_path)) {
					// Collect even if collecting directory is invalid
					native_path = path;
				}

				return CollectCanonicalDirectoryInfo (path);
			}
			catch (FileCollectorException e) {
				// DiagLib needs this in-case we move off
				return _HandleCollectionError (e);
			}
		}

		private long CollectDirectoryStats (string orig_path, bool disable_wow64, bool recursive)
		{
			try {
				FsData file_info;
				// Stats are enumerated from orig_path, not the canonical path. Only the UID lookup
				// uses the canonical form.
				string path = GetCanonicalDirectoryPath (orig_path, out file_info, disable_wow64);
				string native_path;

				if (!GetNativePath(path, file_info, out native_path)) {
					// Collect even if collecting directory is bogus
					native_path = path;
				}

				long uid = CollectCanonicalDirectoryInfo (path);
				FsDirectoryStats stats = new FsDirectoryStats ();
				stats.DirectoryUID = uid;
				stats.Recursive = false;
				// The first Write stores the non-recursive counts. The same stats object then
				// keeps accumulating descendants and is written again with Recursive set, so the
				// recursive row includes the top-level counts.
				List<string> children = AddDirStats (orig_path, disable_wow64, stats);

				stats.Write (_db);

				if (recursive) {
					stats.Recursive = true;
					AddRecursiveDirStats (children, disable_wow64, stats);
					stats.Write (_db);
				}
				return uid;
			} catch (FileCollectorException e) {
				return _HandleCollectionError (e);
			}
		}

		/// <summary> This function actually does the heavy lifting, but should only
		/// be passed a canonical directory path.
		/// 
		/// </summary>
		private long CollectCanonicalDirectoryInfo (string canonical_path)
		{
			try {
				long uid = SdGuid.Id (canonical_path);
				// A new directory first stores its whole chain of missing ancestors recursively,
				// so parent_uid always refers to a stored row. A root or share ends the recursion
				// when its parent path is empty.
				if (!LookupDirectoryUID (ref uid, canonical_path)) {
					string parent_path = LongPath.GetDirectory_NoPrefix (canonical_path);
					long parent_uid = 0;
					if (!String.IsNullOrEmpty (parent_path)) {
						parent_uid = CollectCanonicalDirectoryInfo (parent_path);
					}

					if (!StoreDirectoryInfo (uid, parent_uid, canonical_path)) {
						return 0;
					}
					return uid;
				}
				return uid;
			} catch (FileCollectorException e) {
				return _HandleCollectionError (e);
			}
		}

		/// <summary> Compute the Wow64 Parent for this directory (if there is one), which is usually
		/// not the same as the parent directory, especially if this directory
		/// get Wow64 redirected.
		/// 
		/// </summary>
		/// <param name="path">The path used by Api's to access this directory, relative to current view</param>
		/// <param name="info">The file system info for this directory</param>
		/// <param name="parent_uid">The normal parent directory UID</param>
		/// <returns></returns>
		private long GetWow64Parent (string path, FsData info, long parent_uid)
		{
			if (_is_64bit_os) {
				// On 64-bit Windows a System32 item seen through the x86 view really lives in
				// SysWOW64. Its "Wow64 parent" is therefore the redirected directory, not its
				// logical parent.
				if (LongPath.IsInSystem32(path)) {

					if (info != null) {
						FsData x64_info;

						if (LongPath.GetDirectoryInfo(path, out x64_info, false)) {

							// only continue if the system32 path isn't a junction...this means 
							// only C:\Windows\ doesn't have a wow64 path
							if (x64_info.IsSameAs(info)) {
								string parent_path = LongPath.GetDirectory (path);
								FsData x86_info_disabled, x86_info_enabled;

								// If Wow64 redirection can actually happen here
								if (!String.IsNullOrEmpty(path) && 
								    LongPath.GetDirectoryInfo(parent_path, out x86_info_disabled, false) &&
								    LongPath.GetDirectoryInfo(parent_path, out x86_info_enabled, true) &&
								    !x86_info_enabled.IsSameAs(x86_info_disabled)) {
									
									// The redirected-to location, is actually the Wow64 parent
									long native_parent_uid = CollectCanonicalDirectoryInfo (LongPath.Wow64RedirectCandidate(parent_path));
									// Returning 0 and returning the UID are the same value here. A
									// failed parent collection yields 0.
									if (native_parent_uid == 0) {
										return 0;
									}
									return native_parent_uid;
								}
							}
							else {
								// Its a junction, so no Wow64 path
								return 0;
							}
						}
						else {
							// This directory is in system32, but doesn't exist on the x64 view...thus
							// its no Wow64 path
							return 0;
						}
					}
					else {
						// Caller doesn't know if this file even exists...what is the point of
						// computing a Wow64 path
						return 0;
					}
				}
				else if (LongPath.IsInSysWow64(path) && info != null) {
					// native view is coming into Wow64, so is a Wow64 parent
					if (LongPath.IsDirectChildOfSysWow64(path)) {
						return CollectCanonicalDirectoryInfo (LongPath.GetSystem32Path());
					}
					FsData native_directory_info;
					if (LongPath.GetDirectoryInfo(LongPath.ReverseWow64RedirectCandidate(path), out native_directory_info, false)) {
						// If the SysWow64 directory is actually a junction, then no Wow64 parent exists
						if (!native_directory_info.IsSameAs(info)) {
							return 0;
						}
					}
					else {
						// system32 location doesn't exist, so no Wow64 parent
						return 0;
					}
				}
			}
			// On a 32-bit OS, and for paths outside System32 and SysWOW64, the Wow64 parent is the
			// ordinary parent.
			return parent_uid;
		}

		private long GetWow64Parent (string logical_path, long native_parent_uid)
		{
			logical_path = LongPath.GetDirectory_NoPrefix(logical_path);
			// Passing true resolves the parent in the x64 view. The given parent UID is used when
			// that fails.
			long wow64_directory_uid = CollectDirectoryInfo (logical_path, true);
			if (wow64_directory_uid == 0) {
				return native_parent_uid;
			}
			return wow64_directory_uid;
		}

		/// <summary> Collect file version info
		/// 
		/// </summary>
		private void CollectFileVersion (string path, long uid)
		{
			FileVersion file_version = FileVersion.GetFileVersion (path, uid);
			if (file_version != null) {
				file_version.Store (_db);
			}
		}
		#endregion

		#region Enumeration Helper

		/// <summary> Adds directory stats to path.
		/// </summary>
		private List<string> AddDirStats (string path, bool disable_wow64, FsDirectoryStats stats)
		{
			List<string> child_directories = new List<string>();
			string path_enum = path + "\\*";
			if(path.Contains("*") || path.Contains("?")) {
				throw new ArgumentException ("Wildcards appear too early in expression", "wildcard_expr");
			}

			// This API screws up the AutoRelease stuff
			IntPtr find_handle = IntPtr.Zero;
			try {
				FileSystem.WIN32_FIND_DATA data = new FileSystem.WIN32_FIND_DATA();
				if (FileSystem.TryFindFirstFile (path_enum, out data, disable_wow64, out find_handle) == WinError.Success) {
					do {
						if ((data.dwFileAttributes & FileAttributes.Directory) == FileAttributes.Directory) {
							// "." and ".." are returned by the find API and must be skipped, or
							// the recursive walk would loop forever.
							if (data.cFileName != "." && data.cFileName != "..") {
								child_directories.Add (path + "\\" + data.cFileName);
								stats.SubdirCount++;
							}
						}
						else {
							stats.FileCount++;
							// The size is split into two 32-bit halves. Example: high 1, low 5
							// gives 4294967301 bytes.
							ulong file_size = data.nFileSizeHigh;
							file_size <<= 32;
							file_size |= data.nFileSizeLow;
							stats.LargestFileSize = (long)Math.Max (file_size, (ulong)stats.LargestFileSize);
							stats.TotalFileSize += (long)file_size;
						}
					} while (FileSystem.FindNextFile (find_handle, out data, disable_wow64));
				}
				// FindClose runs on both the normal and the exception path, since the raw handle
				// is managed by hand instead of through a wrapper.
				FileSystem.FindClose (find_handle);
			} catch (Exception) {
				FileSystem.FindClose (find_handle);
			}
			return child_directories;
		}

		private void AddRecursiveDirStats (List<string> dirs, bool disable_wow64, FsDirectoryStats stats, 
			int level = 0)
		{
			foreach (string child in dirs) {
				AddRecursiveDirStats (AddDirStats (child, disable_wow64, stats), disable_wow64, stats, level+1);
			}
		}

		/// <summary> Computes the list of files matching 'wildcard_expr' in its directory,
		/// and optionally the child directories found there.
		/// </summary>
		private List<string> GetFileList (string wildcard_expr, bool disable_wow64, 
				List<string> out_directories = null)
		{
			List<string> file_list = new List<string>();
			if (out_directories != null) {
				// The caller's list is cleared, so passing a shared list discards its earlier
				// contents.
				out_directories.Clear();
			}
			string directory = LongPath.GetDirectory (wildcard_expr);
			// Only the last path segment may hold wildcards. FindFirstFile matches just the final
			// component.
			if (directory.Contains("*") || directory.Contains("?")) {
				throw new ArgumentException ("Wildcards appear too early in expression", "wildcard_expr");
			}

			// This API screws up the AutoRelease stuff
			IntPtr find_handle = IntPtr.Zero;
			try {
				FileSystem.WIN32_FIND_DATA data = new FileSystem.WIN32_FIND_DATA();
				if (FileSystem.TryFindFirstFile (wildcard_expr, out data, disable_wow64, out find_handle) == WinError.Success) {
					do {
						if ((data.dwFileAttributes & FileAttributes.Directory) == FileAttributes.Directory) {
							if (out_directories != null && data.cFileName != "." && data.cFileName != "..") {
								out_directories.Add (directory + "\\" + data.cFileName);
							}
						}
						else {
							file_list.Add (directory + "\\" + data.cFileName);
						}
					} while (FileSystem.FindNextFile (find_handle, out data, disable_wow64));
				}
				FileSystem.FindClose (find_handle);
			} catch (Exception) {
				FileSystem.FindClose (find_handle);
				return new List<string>();
			}
			return file_list;
		}

		/// <summary> Computes the list of subdirectories of a directory.
		/// </summary>
		private List<string> GetSubdirectoryList (string directory, bool disable_wow64)
		{
			List<string> directory_list = new List<string>();
			GetFileList (directory + "\\*", disable_wow64, directory_list);
			return directory_list;
		}

		#endregion

		public static void GetNativePathsFromViews (Db db, string path, out string native_path_for_wow64, out string native_path)
		{
			FileInfoCollector FileInfoCollector = new FileInfoCollector (db);
			FileInfoCollector.GetNativePathsFromViews (path, out native_path_for_wow64, out native_path);
		}

		public void GetNativePathsFromViews (string path, out string native_path_for_wow64, out string native_path)
		{
			// Both outputs are null when the matching view gives no directory or any lookup fails,
			// since all errors are swallowed.
			native_path_for_wow64 = native_path = null;
			long uid_wow64;
			long uid;

			try {
				uid_wow64 = 0;
				uid = CollectDirectoryInfo (path, out uid_wow64);

				if (uid != 0) {
					DirectoryInfo info = DirectoryInfo.Lookup (_db, uid, null);
					try {
						native_path = info.NativePath;
					}
					catch {
					}
				}
				if (uid_wow64 != 0) {
					DirectoryInfo info = DirectoryInfo.Lookup (_db, uid_wow64, null);
					try {
						native_path_for_wow64 = info.NativePath;
					}
					catch {
					}
				}
			} catch {
			}
		}

		/// <summary> Resolve native paths in, taking WindowsSxS reparse points and Wow64 redirection into account.
		/// </summary>
		private bool GetNativePath (string path, FsData file_info, out string native_path)
		{
			native_path = path;
			if (!_is_64bit_os) {
				// 32-bit APIs correctly handle these paths
				return false;
			}

			if (LongPath.ResolveSysnative(ref path)) {
				native_path = path;
				return true;
			}

			FsData native_file_info;
			if (file_info != null && LongPath.GetFileInfo(path, out native_file_info, true)) {
				// If native and wow64 locations of the file are identical, then its not a
				// real file, just a Wow64 segment of the WindowsSxS hierarchy
				if (file_info.IsSameAs(native_file_info)) {
					return false;
				}
				LongPath.Wow64Redirect (ref native_path);
				return true;
			}

			// Do Wow64 redirection, so that native data can be collected
			return LongPath.Wow64Redirect(ref native_path);
		}

		/// <summary> This is a thin wrapper around LongPath.GetCanonicalPath.
		/// </summary>
		private static string GetCanonicalFilePath(string path, out FsData file_info, bool disable_wow64)
		{
			return LongPath.GetCanonicalPath (path, out file_info, disable_wow64);
		}

		/// <summary> This is a thin wrapper around LongPath.GetCanonicalPath except that it performs some
		/// caching to improve performance.
		/// </summary>
		private string GetCanonicalDirectoryPath(string path, out FsData dir_info, bool disable_wow64)
		{
			_count_get_canonical_directory_path++;
			// The view flag prefixes the key because the same text resolves differently with
			// redirection on and off. Example: "!C:\Windows\System32" and "@C:\Windows\System32"
			// are separate entries.
			string key = (disable_wow64 ? "!" : "@") + path;
			dir_info = null;
			object rv = _dir_cache[key];
			if (rv != null) {
				_count_get_canonical_directory_path_hit++;
				_count_get_canonical_directory_path_cache_hit++;
				// we still need dir_info
				LongPath.GetDirectoryInfo (path, out dir_info, disable_wow64);
				return rv.ToString();

			}
			string return_me = LongPath.GetCanonicalPath (path, out dir_info, disable_wow64);
			// Empty results are not cached, so a path that failed to resolve is retried on the
			// next call.
			if (!String.IsNullOrEmpty(return_me)) {
				_dir_cache[key] = return_me;
			}
			return return_me;
		}

		public delegate byte[] GetFileContentDelegate (string file);

		public GetFileContentDelegate GetFileContent { private get; set; }

		private byte[] ReadFileContents (string native_path, FsData file_info, uint size_limit,
			 	SizeExceededAction action_if_exceeded, out FileInfo.ContentPart part)
		{
			part = FileInfo.ContentPart.None;
			byte [] rv;
			// When GetFileContent is set, contents come from the delegate and size limits are
			// ignored. A null result is recorded as part None.
			if (GetFileContent != null) {
				// We're in packaging mode
				rv = GetFileContent (native_path);
				part = rv == null ? FileInfo.ContentPart.None : FileInfo.ContentPart.All;
				return rv;
			}

			uint actual_size_limit = size_limit;
			// A limit at or above the file size reads the whole file. Example: limit 4096 on a
			// 1000-byte file reads 1000 bytes as All. On a 10000-byte file it reads 4096 bytes as
			// Head, or as Tail with Tail.
			if (actual_size_limit >= file_info.Size) {
				part = FileInfo.ContentPart.All;
				actual_size_limit = (uint)file_info.Size;
			} else {
				part = action_if_exceeded == SizeExceededAction.Tail ? FileInfo.ContentPart.Tail : FileInfo.ContentPart.Head;
			}

			byte [] read_data = null;
			// The tail is read only when the file is actually truncated. A file that fits reads
			// from the start even with Tail.
			bool tail = action_if_exceeded == SizeExceededAction.Tail && actual_size_limit < file_info.Size;
			LongPath.ReadFileContents (native_path, actual_size_limit, tail, out read_data, _is_64bit_os);
			return read_data;
		}

		/// <summary> Opens native files for reading...mostly used for computing hashes.
		/// </summary>
		/// <param name="info">The file to open.</param>
		private System.IO.FileStream OpenFileForReading (FileInfo info)
		{
			IntPtr handle = FileSystem.OpenFileForReading (info.NativePath, _is_64bit_os);
			// ownsHandle is true, so disposing the stream closes the native handle.
			SafeFileHandle safe_handle = new SafeFileHandle (handle, true);
			if (!safe_handle.IsInvalid) {
				return new FileStream (safe_handle, FileAccess.Read);
			}
			return null;
		}

		/// <summary> Computes a hash of a file using various algorithms.</summary>
		/// <param name="hash_type">The hash algorithm (MD5, SHA1, or SHA256)</param>
		private byte [] ComputeFileHash (string path, HashType hash_type, bool disable_wow64)
		{
			try {
				// Collect the info wrt current view
				FsData info;
				path = GetCanonicalFilePath(path, out info, disable_wow64);
				IntPtr handle;
				WinError code = FileSystem.TryOpenFileForReading (path, disable_wow64, out handle);
				if (code != WinError.Success) {
					return null;
				}

				// Make it a .Net file object
				SafeFileHandle safe_handle = new SafeFileHandle (handle, true);
				FileStream inStream = new FileStream(safe_handle, FileAccess.Read);

				// Do the hash
				HashAlgorithm algorithm;
				switch (hash_type) {
					case HashType.MD5:
						algorithm = new MD5CryptoServiceProvider();
						break;
					case HashType.SHA1:
						algorithm = new SHA1CryptoServiceProvider();
						break;
					case HashType.SHA256:
						algorithm = new SHA256Managed();
						break;
					default:
						throw new ArgumentException ("Invalid hash algorithm", "hash_type");
				}
				byte [] rv = algorithm.ComputeHash (inStream);
				inStream.Close ();
				safe_handle.Close ();
				return rv;
			} catch (ArgumentException exc) {
				// An unknown hash type is passed to the caller. Every other failure, including an
				// open or read error, yields null.
				throw exc;
			} catch (Exception) {
			}
			return null;
		}


		private bool IsFileCollectable (string path)
		{
			if (CollectOnlyExecutables) {
				if (GetExecutableFileType(path, true) != ExecutableFileType.NotExecutable) {
					return true;
				}
				return false;
			}
			return true;
		}

		public static ExecutableFileType GetExecutableFileType (string path, bool native = false)
		{
			// The native view is used only on a 64-bit OS. Elsewhere this would ask for
			// redirection control that does not exist.
			uint exe_type = FileSystem.SHGetFileInfoExeType(path, native && _is_64bit_os);
			// SHGetFileInfo with SHGFI_EXETYPE puts the signature in the low word and the
			// subsystem version in the high word. A PE signature with a zero high word is a
			// console application or batch file.
			uint exe_type_lsw = exe_type & 65535;
			switch (exe_type_lsw) {
				case 23117:
					return ExecutableFileType.DosExecutableMZ;
				case 17742:
					return ExecutableFileType.DosExecutableNE;
				case 17743:
					break;
				case 17744:
					// Only the high word, the subsystem version, is tested here.
					if ((exe_type & 4294901760)!=0) {
						return ExecutableFileType.WindowsExecutablePE;
					}
					return ExecutableFileType.WindowsConsoleOrBatch;
			}
			// Unrecognised or zero results fall back to judging by file extension.
			return IsPeExt(path);
		}

		private static List<string> _ExtList = new List<string>() { ".exe", ".bat", ".com", ".pif", ".scr", ".dll", ".vbs", ".sys" };

		private static ExecutableFileType IsPeExt(string path)
		{
			// The comparison is lowercase and the list holds lowercase entries, so "APP.EXE"
			// matches ".exe".
			string ext = System.IO.Path.GetExtension(path).ToLower();
			if (String.IsNullOrEmpty(ext)) {
				return ExecutableFileType.NotExecutable;
			}
			else if (!String.IsNullOrEmpty(_ExtList.Find(p => p.Equals(ext)))) {
				return ExecutableFileType.WindowsExecutablePE;
			}
			return ExecutableFileType.NotExecutable;
		}

		/// <summary> True if Os is 64-bit.
		/// 
		/// </summary>
		private static bool _is_64bit_os = App.Current.Architecture == Framework.SdOs.OsArchitecture.X64;

		public bool DisplayProgress { private get; set; }
		public bool CollectOnlyExecutables { private get; set; }

		public BackgroundWorker BackgroundWorker { get; set; }

		#region File Examiner
		public delegate bool FileExaminerFn(FileInfo info, System.IO.FileStream contents_stream);

		private FileExaminerFn CreateInitialDataExaminer(byte [] initial_data) 
		{
			if (initial_data == null) {
				return null;
			}
			return (info,stream) => {
				try {
					// The filter accepts a file only when its first initial_data.Length bytes
					// equal initial_data. A shorter file, or any read error, rejects it.
					byte [] initial = new byte [initial_data.Length];
					int read = stream.Read (initial, 0, initial.Length);
					if (read == initial.Length) {
						return StRegEnum.DataEquals (initial, initial_data);
					}
				} catch {
				}
				return false;				
			};
		}

		private bool FileIsAccepted (FileInfo info, FileExaminerFn filter)
		{
			if (String.IsNullOrEmpty(info.NativePath)) {
				return false;
			}
			if (filter == null) {
				return true;
			}
			try {
				
				using (System.IO.FileStream stream = OpenFileForReading(info)) {
					if (stream != null) {
						return filter(info, stream);
					}
				}
			} catch {
			}
			return false;
		}
		#endregion

		#region 7-Zip Package
		public enum CollectionResult {
			ContentsCollected = 0,
			ContentsDidNotMatch,
			ErrorCollecting,
			NotCollected = ErrorCollecting
		}

		public enum HashType {
			MD5 = 0,
			SHA1,
			SHA256,
			Md5 = MD5,
			Sha1 = SHA1,
			Sha256 = SHA256
		}

		public enum SizeExceededAction {
			Discard = 0,
			Head,
			Tail
		}

		private string GetFilesZipPath()
		{
			string temp_directory = App.Current.PrivateTempDir;
			return temp_directory + "\\Files.7z";
		}

		private string BuildPathInZip (string requested_dir, string original_file_path)
		{
			if (requested_dir != null) {
				// A non-null inner directory needs at least 3 characters. A second character of
				// '_' is rejected, so it cannot look like a flattened drive prefix such as "C_".
				if (requested_dir.Length <= 2) {
					throw new ArgumentException ("Script error: Requested files.zip inner directory must either be null or have at least 3 characters.", "requested_dir");
				}
				else if (requested_dir[1] == '_') {
					throw new ArgumentException ("Script error: Requested files.zip inner directory cannot have an underscore in the first two characters.", "requested_dir");
				}
				return requested_dir + "\\" + LongPath.GetFilename (original_file_path);
			} else {
				// With no directory given, the full source directory is flattened into one name by
				// replacing ':' and '\' with '_', so distinct source paths stay distinct inside
				// the archive; the file goes in that folder.
				string dir = LongPath.GetDirectory(original_file_path);
				dir = dir.Replace(':', '_');
				dir = dir.Replace('\\', '_');
				return dir + "\\" + LongPath.GetFilename (original_file_path);
			}
		}
		#endregion

		#region Combine File Content Pass-1 and Pass-2
		private enum ContentPartComparison {
			Identical = 0,
			OldIsSuperior,
			NewIsSuperior,
			ShouldCombine,
			Incompatible
		}

		private ContentPartComparison CompareContentParts (FileInfo old_info, FileInfo.ContentPart new_part, uint new_size, ulong total_size)
		{
			// Decides whether a second content read replaces, keeps or merges with the stored
			// blob. old_size is the stored blob length, new_size the fresh read, total_size the
			// file length on disk.
			ulong old_size = (ulong)Blob.GetBlobSize (_db, old_info.ContentsID);
			switch (old_info.ContentsPart) {
				case FileInfo.ContentPart.All:
					if (old_size < new_size) {
						return ContentPartComparison.NewIsSuperior;
					}
					else if (old_size > new_size) {
						return ContentPartComparison.OldIsSuperior;
					}
					// Identical size
					if (new_part == FileInfo.ContentPart.All) {
						return ContentPartComparison.Identical;
					}
					// These two are totally bogus actually
					return ContentPartComparison.OldIsSuperior;
				case FileInfo.ContentPart.Head:
					if (new_part == FileInfo.ContentPart.Tail) {
						// can only combine if total_size is not obscenely big
						if (total_size < (old_size + new_size * 3) / 2) {
							// Probably shouldn't store anything...inherently buggy because we have to re-collect the zip if we do this
							return ContentPartComparison.ShouldCombine;
						}
						return ContentPartComparison.Incompatible;
					}
					else if (old_size < new_size) {
						// Common situation...H < N
						return ContentPartComparison.NewIsSuperior;
					}
					else if (old_size > new_size) {
						// Probably common, as completely-collect files get backed up by partial collects
						return ContentPartComparison.OldIsSuperior;
					}
					// Paranoid, disk probably changed, but...
					return ContentPartComparison.Identical;
				case FileInfo.ContentPart.Tail:
					if (new_part == FileInfo.ContentPart.Head) {
						// can only combine if total_size is not obscenely big
						if (total_size < (old_size + new_size * 3) / 2) {
							// Cannot currently stored combined head&tail right now due to bogosity of
							// needing to re-collect the head
							return ContentPartComparison.ShouldCombine;
						}
						return ContentPartComparison.Incompatible;
					}
					else if (old_size < new_size) {
						// Mostly common, H < N
						return ContentPartComparison.NewIsSuperior;
					}
					else if (old_size > new_size) {
						// Shouldn't happen, odd sizes, but possible
						return ContentPartComparison.OldIsSuperior;
					}
					// Paranoid, disk probably changed, but...
					return ContentPartComparison.Identical;
			}
			// Any stored part other than All, Head or Tail (such as None) is always replaced by
			// the new read.
			return ContentPartComparison.NewIsSuperior;
		}
		#endregion

		#region Stats
		/// <summary>
		/// Every anticipated collection failure is turned into a UID of 0.
		/// </summary>
		private long _HandleCollectionError (FileCollectorException e)
		{
			return 0;
		}
		#endregion

		#region Development

		internal void ShowStats()
		{
			string message = "Statistics:\n";
			message += "  Lookup file by UID: " + _count_lookup_file_uid_hit + " of " + _count_lookup_file_uid + "\n";
			message += "  Lookup directory by UID: " + _count_lookup_directory_uid_hit + " of " +
				_count_lookup_directory_uid + " (Cache: " + _count_lookup_directory_uid_cache_hit + " hits, " + 
				_count_lookup_directory_uid_cache_miss + " misses)\n";
			message += "  Get canonical directory: " + _count_get_canonical_directory_path_hit + " of " +
				_count_get_canonical_directory_path + " (" + _count_get_canonical_directory_path_cache_hit + " cached)\n";

			System.Windows.Forms.MessageBox.Show(message);
		}

		#endregion
	}
}
