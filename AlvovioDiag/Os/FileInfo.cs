/*
 * Represents one collected file as an object built from a find-data record, from a read error or
 * from a database row, and reads it back through several lookup queries. Rows are read by column
 * position, so the shared columns array and the offsets derived from its length must stay in step
 * with the constructor that reads the row. Collected text, version, archive path and permission
 * state load lazily through the object's database handle and are cached per instance. The bulk
 * lookups join the directory, version, archive-map and permission tables and fill those caches
 * directly, so later property reads avoid extra queries.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Data;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Framework.WinApi;
using Alvovio.Diag.Tables;


namespace Alvovio.Diag.Os
{
	public class  FileInfo  :  FsObject
	{
		/// <summary>
		/// Thrown by the collect-and-lookup helpers when no present file can be produced, including
		/// when any inner step throws.
		/// </summary>
		public  class  FileException  :  Exception
		{
			public  FileException (string reason): base (reason) {}
		}

    // Any version is cached in addition to the main object

		private FileVersion    m_version               =  null;
		/// <summary>
		/// Cache for CollectedText; it stays null while loading fails or finds nothing, so later
		/// reads try again.
		/// </summary>
		private string         _collected_text         =  null ;
		/// <summary>
		/// Set only through SetPathInArchive, where an empty path becomes null.
		/// </summary>
		private string         _path_in_archive        =  null ;
		/// <summary>
		/// Tri-state cache: null means not yet queried or the query failed; HasPermissions treats
		/// null as false.
		/// </summary>
		private bool?          _has_permissions        =  null ;

		/// <summary>
		/// Parameterless constructor for derived types; it leaves every property at its default
		/// value.
		/// </summary>
		protected  FileInfo ()  {}
    
		private FileInfo
		(
			Db          db,
			DataRow     row,
			DirectoryInfo parent = null
		)
			:
			base (db, row, parent)
		{
			// Indices 12 to 22 follow the order of the columns array: Size 12, Contents 13,
			// ContentsPart 14, MD5 15, SHA1 16, IsProtected 17, ExecutableFileType 18,
			// ContentsHtml 19, FormatTypeI 20, SHA256 21, SigStatus 22; the earlier columns are
			// not read here.
			Size              =   (ulong)  SdConvert.ChangeType <long> (row [12], 0L) ;
			ContentsID        =            SdConvert.ChangeType <long> (row [13], 0L) ;
			ContentsHtmlID    =            SdConvert.ChangeType <long> (row [19], 0L) ;
			Format            =    (FsFiles.FormatType)   SdConvert.ChangeType <int>  (row [20],      0) ;
			ContentsPart      =    (ContentPart) SdConvert.ChangeType <int>  (row [14],	0) ;

      // ToString on a DBNull cell gives an empty string, so a missing hash reads as "".
      MD5               =  row [15].ToString () ;
			SHA1              =  row [16].ToString () ;
			IsProtected       =  SdConvert.ChangeType <bool> (row[17], false) ;
			ExeFileType       =  (ExecutableFileType) SdConvert.ChangeType <int> (row[18], 0) ;

			SHA256          =  row [21].ToString () ; 
			SigStatus       =  (SigStatusType) row [22] ;
		}

		internal  FileInfo
		(
			FileSystem.WIN32_FIND_DATA   data,
			long                          uid,
			long                          parent_uid,
			long                          wow64parent_uid,
			long                          blob_id,
			FsFiles.FormatType            format,
			ContentPart                   contents_part,
			bool                          is_protected,
			ExecutableFileType                    type
		)
			:
			base (data, uid, parent_uid, wow64parent_uid)
		{
			// A find-data record carrying the directory attribute is rejected, because directories
			// are a separate object type.
			if (attribute_directory)  throw  new ArgumentException ("Not a file.", "data");

			// Combines the high and low 32-bit halves of the size from the find data; a high half
			// of 1 with a low half of 0 gives 4294967296.
			Size              =  SdConvertWin.MakeUlong (data.nFileSizeHigh, data.nFileSizeLow) ;
			ContentsID        =  blob_id ;
			Format            =  format ;
			// When the HTML flag is set, the same blob holds both plain and HTML contents, so both
			// IDs point to blob_id.
			if ((Format & FsFiles.FormatType.HTML)  ==  FsFiles.FormatType.HTML)
			{
				ContentsHtmlID  =  blob_id;
			}
			ContentsPart      =  contents_part;
			// Hashes are not computed on this path and start as empty strings, not null.
			MD5               =  SHA1  =  SHA256  =  "";
			SigStatus         =  (SigStatusType) 0 ;
			IsProtected       =  is_protected ;
			ExeFileType       =  type ;
		}

		/// <summary>
		/// Describes a file that could not be read: only the name, the error and the UIDs are kept,
		/// and all content fields are empty or zero.
		/// </summary>
		internal  FileInfo  (string name, WinError error, long uid, long parent_uid, long wow64parent_uid)
			:
			base (name, error, uid, parent_uid, wow64parent_uid)
		{
			Size          =  0;
			ContentsID    =  0;
			ContentsHtmlID  = 0;
			ContentsPart  =  ContentPart.None;
			MD5           =  SHA1  =  SHA256  =  "";
			SigStatus     =  (SigStatusType) 0 ;
			IsProtected   =  false ;
			ExeFileType   =  ExecutableFileType.NotExecutable;
		}


		public  ulong                 Size               {get; private set;}
		public  long                  ContentsID         {get; private set;}
		// ID of contents in blob table. Also indicates presence of contents, that is if 0 then contents are not collected in DB
		public  long                  ContentsHtmlID     {get; private set;}
		public  FsFiles.FormatType    Format             {get; private set;} 
		// Format of the file like ASCII or HTML or any combination of these two
		public  ContentPart           ContentsPart       {get; private set;}
		public  string                MD5                {get; protected set;}
		public  string                SHA1               {get; private set;}
		public  string                SHA256             {get; protected set;}
		public  bool                  IsProtected        {get; private set;}
		public  ExecutableFileType    ExeFileType        {get; private set;}
		public  SigStatusType         SigStatus          {get; protected set;}


		/// <summary>
		/// Head and Tail are bit values, so All (3) equals Head | Tail (1 | 2).
		/// </summary>
		public  enum  ContentPart
		{
			None  =  0,
			Head  =  1,
			Tail  =  2,
			All   =  3
		}


    /// <summary>
    /// Derived from Name on every read and written as its own column by Store.
    /// </summary>
    public  string  Extension
    {
      get {return LongPath.GetFileExtension (Name);}
    }

    public bool  AreContentsCollectedInDatabase
    {
      // All three must hold; a ContentsID of 0 means no blob row was written for this file.
      get {return   Exists
                &&  (Error == WinError.Success)
                &&  (ContentsID > 0);
      }
    }
    public bool  IsHtmlContentCollectedInDatabase
    {
      get {return   Exists
                &&  (Error == WinError.Success)
                &&  (ContentsID > 0) 
                &&  (ContentsHtmlID > 0) ;
      }      
    }


    public bool  AreContentsCollectedInArchive
    {
      // Unless a path was set by a bulk lookup, each read runs a query against the archive map
      // table.
      get {return !string.IsNullOrEmpty (GetPathInArchive ());}
    }

    public bool  AreContentsCollected
    {
			get
			{
				// This check matters for the archive branch, which does not test Exists itself.
				if (!Exists)  return  false;

				return   AreContentsCollectedInDatabase
					   ||
					   AreContentsCollectedInArchive;
			}
    }


		public  FileVersion  Version
		{
			get
			{
				// The value is cached only after a lookup; with no database handle, None is
				// returned without being cached, so a later read checks again.
				if (m_version  ==  null)
				{
					if (m_db  ==  null)  return  FileVersion.None;
					m_version  =  FileVersion.Lookup (m_db, UID);
				}
				return  m_version;
			}
			// Bulk lookups set the version they read from a joined row, which avoids the per-file
			// query.
			internal set {m_version  =  value;}
		}


		public  string  CollectedText
		{
			get
			{
				// The archive copy is tried before the database blob; an exception, a failed
				// extraction or a binary blob leaves the cache null, so the next read tries again.
				if (_collected_text  ==  null)
				{
					try
					{
						// Return null if the database is not available
						if ((m_db  ==  null)  ||  (m_db.State  ==  System.Data.ConnectionState.Closed))
							return  null;

						// First handle the case of archived file
						if (App.Current.IsArchivePresent  &&  AreContentsCollectedInArchive)
						{
              string  temp_in7z  =  GetPathInArchive ();
              St7z  archive 
                  =  new St7z (LongPath.Combine (App.Current.PrivateTempDir, "Files.7z"));

							// Probes __temp1.txt, __temp2.txt and so on until a name is unused; if
							// the first two exist, the loop stops with tcount 3.
							int  tcount  =  0;
							do  {} while (File.Exists (LongPath.Combine (App.Current.PrivateTempDir, "__temp" + (++tcount) + ".txt")));
							string  outfile  =  LongPath.Combine (App.Current.PrivateTempDir, "__temp" + (tcount) + ".txt");
							// The temporary file is deleted only after a successful extraction.
							if (archive.ExtractFile (temp_in7z, outfile))
							{
								_collected_text  =  ReadTextFromFile (outfile);

								File.Delete (outfile);
							}      
						}
						// Handle the case of database required
						else  if (AreContentsCollectedInDatabase)
						{
							// Binary blobs are left out, because the property exposes text only.
							Blob  blob  =  Blob.GetBlob (m_db, ContentsID);
							if (blob.Encoding  !=  Blob.EncodingType.Binary)
							{
								_collected_text  =  blob.ToString ();
							}
						}
					}
					catch
					{
						_collected_text  =  null;
					}
				}
				return  _collected_text;
			}
		}
    

    /// <summary>
    /// Returns "" for an empty file without detecting an encoding, and null when the detected
    /// encoding is none of the text types handled below.
    /// </summary>
    private string  ReadTextFromFile (string file_path)
    {
      byte[]  file_content  =  File.ReadAllBytes (file_path);
      if (file_content  ==  null)  return  null;
      if (file_content.LongLength  ==  0)  return  "";

      Blob.EncodingType  encoding  =  Blob.DetectEncoding (file_content);
      switch (encoding)
      {
        case  Blob.EncodingType.ASCII:
        case  Blob.EncodingType.ANSI:
        {
          // ASCII and ANSI bytes are both decoded with the system default code page.
          return  Encoding.Default.GetString (file_content);
        }
        case  Blob.EncodingType.UTF8:
        {
          return  Encoding.UTF8.GetString (file_content);
        }
        case  Blob.EncodingType.Unicode:
        {
          // The Unicode decoder is picked from the bytes themselves by Blob.UnicodeFor.
          return  Blob.UnicodeFor (file_content).GetString (file_content);
        }
        default:
        {
          return  null;
        }
      }
    }

    
		/// <summary>
		/// Inserts one new row; fields are added by name, so their order here does not need to
		/// match the columns array.
		/// </summary>
		internal  void  Store (Db db)
		{
			Sql<FsFiles>  sql  =  new Sql<FsFiles> (db);

			sql.AddField (FsFiles.UID,                         UID);
			sql.AddField (FsFiles.ParentDirectory_LTH,         ParentUID);
			sql.AddField (FsFiles.Wow64ParentDirectory_LTH,   Wow64ParentUID);
			sql.AddField (FsFiles.Filename_LTH,                Name);
			sql.AddField (FsFiles.Extension_LTH,               Extension);
			sql.AddField (FsFiles.ShortName_LTH,               ShortName);
			sql.AddField (FsFiles.TimeCreated_LTH,             TimeCreated);
			sql.AddField (FsFiles.TimeAccessed_LTH,            TimeAccessed);
			sql.AddField (FsFiles.TimeModified_LTH,            TimeModified);
			// Size is stored as a signed long, and the row constructor casts it back to ulong,
			// which keeps the same 64 bits.
			sql.AddField (FsFiles.Size_LTH,                    (long) Size);
			sql.AddField (FsFiles.Attributes_LTH,              (int)  Attributes);
			sql.AddField (FsFiles.ReparseTag_LTH,              (int)  ReparseTag);
			sql.AddField (FsFiles.Exists_LTHD,                 Exists);
			sql.AddField (FsFiles.Error_LTHD,                  (int)  Error);
			sql.AddField (FsFiles.Contents_LTH,                ContentsID);
			sql.AddField (FsFiles.ContentsHtml,                ContentsHtmlID);
			sql.AddField (FsFiles.FormatTypeI,                 (int)  Format);
			sql.AddField (FsFiles.ContentsPart_LTHD,           (int)  ContentsPart);
			sql.AddField (FsFiles.MD5_LTH,                     MD5);
			sql.AddField (FsFiles.SHA1_LTH,                    SHA1);
			sql.AddField (FsFiles.SHA256_LTH,                  SHA256);
			sql.AddField (FsFiles.IsProtected_LTH,             IsProtected);
			sql.AddField (FsFiles.ExecutableFileType_LTHD,     (int)  ExeFileType);
			sql.AddField (FsFiles.SigStatusI,                  (int)  SigStatus);

			sql.Insert ();
		}



		/// <summary>
		/// Order defines the row layout read by the row constructor; the joined queries also use
		/// its length (23) as the offset where columns from other tables begin.
		/// </summary>
		static  Field[]  columns  =
		{
			FsFiles.UID,
			FsFiles.ParentDirectory_LTH,
			FsFiles.Wow64ParentDirectory_LTH,
			FsFiles.Filename_LTH,
			FsFiles.ShortName_LTH,
			FsFiles.TimeCreated_LTH,
			FsFiles.TimeAccessed_LTH,
			FsFiles.TimeModified_LTH,
			FsFiles.Attributes_LTH,
			FsFiles.ReparseTag_LTH,
			FsFiles.Exists_LTHD,
			FsFiles.Error_LTHD,
			FsFiles.Size_LTH,
			FsFiles.Contents_LTH,
			FsFiles.ContentsPart_LTHD,
			FsFiles.MD5_LTH,
			FsFiles.SHA1_LTH,
			FsFiles.IsProtected_LTH,
			FsFiles.ExecutableFileType_LTHD,
      FsFiles.ContentsHtml,
      FsFiles.FormatTypeI,
			FsFiles.SHA256_LTH,
			FsFiles.SigStatusI,
		};


		// From the DB

		public  static  FileInfo  Lookup (Db db, long uid)
		{
			// A UID of 0 returns null without a query; only the first matching row is used.
			if (db  ==  null)  throw  new ArgumentNullException ("db");

			if (uid  ==  0)  return  null;

			Sql <FsFiles>  sql  =  new Sql<FsFiles> (db);

			sql.AddFields (columns);
			sql.Where.And (FsFiles.UID,  SqlWhere.Operator.Equal,  uid);

			foreach (DataRow r in sql.ExecuteRows().Rows)
			{
				return  new FileInfo (db, r);
			}
			return  null;
		}


		/// <summary>
		/// Splits the path into parent directory and file name, resolves the directory, then
		/// searches by name in it; an empty part or an unknown directory gives null.
		/// </summary>
		public  static  FileInfo  LookupByPath (Db db, string bare_path, SystemView view)
		{
			string  parent_path  =  LongPath.GetDirectory_NoPrefix (bare_path);
			// Returns a bare path
			if (string.IsNullOrEmpty (parent_path))  return  null;

			string  filename     =  LongPath.GetFilename (bare_path);
			if (string.IsNullOrEmpty (filename))  return  null;

			DirectoryInfo  dir   =  DirectoryInfo.LookupByPath (db, parent_path, view); 
			if (dir  !=  null)
			{
				return  LookupByName (db, dir, filename, view);
			}
			return  null;
		}

		/// <summary>
		/// The view must be a single view: Native matches the native parent column, and any other
		/// single view matches the WOW64 parent column.
		/// </summary>
		public  static  FileInfo  LookupByName (Db db, DirectoryInfo dir, string name, SystemView view)
		{
			if (db  ==  null)    throw  new ArgumentNullException ("db");
			if (dir  ==  null)   throw  new ArgumentNullException ("dir");
			if (name  ==  null)  throw  new ArgumentNullException ("name");
			if (name  ==  "")    throw  new ArgumentException ("Invalid name.", "name");
			if (StRegEnum.IsSingle (view)  ==  false)  throw  new ArgumentOutOfRangeException ("view", view, "Invalid view.");

			Sql <FsFiles>  sql  =  new Sql<FsFiles> (db);

			sql.AddFields (columns);
			// The name is compared with a LIKE operator, and the first matching row is returned.
			sql.Where.And (FsFiles.Filename_LTH,  SqlWhere.Operator.Like,  name);
			if (view  ==  SystemView.Native)
				sql.Where.And (FsFiles.ParentDirectory_LTH,  SqlWhere.Operator.Equal,  dir.UID);
			else
				sql.Where.And (FsFiles.Wow64ParentDirectory_LTH,  SqlWhere.Operator.Equal,  dir.UID);

			foreach (DataRow r in sql.ExecuteRows().Rows)
			{
				// The directory passed in becomes the parent, so it does not have to be looked up
				// again.
				return  new FileInfo (db, r, dir);
			}
			return  null;
		}

		/// <summary>
		/// Collects the registry value, unquotes its data as a path, collects that file and reads
		/// it back. An absent value, a file that is not present or any exception all end in
		/// FileException, so the method never returns null.
		/// </summary>
		public static FileInfo LookupFromRegistryValue (Db db, string keyPath, string valueName, SystemView view)
		{
			RegistryCollector	regColl		=  new RegistryCollector(db);
			FileInfoCollector	fiColl		=  new FileInfoCollector(db);

			try
			{
				// Collect reg value
				long valUid = regColl.CollectValue(keyPath, valueName, view);

				// Check if data is actually persent
				StRegValue str	=  StRegValue.Lookup(db, valUid);
				if (StRegValue.IsPresent(str))
				{
					// Get the path string from value & unquote it
					string path	=  Alvovio.Diag.Framework.WinApi.Path.UnquoteSpaces(str.Value);

					// Collect FileInfo
					long fiUid	=  FileInfoCollector.CollectFileInfo(db, path, view);

					FileInfo fi		=  Lookup(db, fiUid);

					// Check if the file actually exists
					if (FsObject.IsPresent(fi))
					{
						return fi;
					}
				}
			}
			catch (Exception)
			{
			}
			throw new FileException("No file");
		}

		/// <summary>
		/// Same collect-then-lookup sequence as LookupFromRegistryValue, starting from a given
		/// path; any failure or a file that is not present ends in FileException.
		/// </summary>
		public static FileInfo CollectByPath (Db db, string FilePath, SystemView view)
		{
			FileInfoCollector	fiColl		=  new FileInfoCollector(db);

			try
			{
				string path	=  Alvovio.Diag.Framework.WinApi.Path.UnquoteSpaces(FilePath);

				// Collect FileInfo
				long fiUid	=  FileInfoCollector.CollectFileInfo(db, path, view);

				FileInfo fi		=  Lookup(db, fiUid);

				// Check if the file actually exists
				if (FsObject.IsPresent(fi))
				{
					return fi;
				}
			}
			catch (Exception)
			{
			}
			throw new FileException("No file");
		}

		/// <summary>
		/// Returns an empty list when the directory has no files in the chosen view; a directory
		/// UID of 0 is rejected before any query runs.
		/// </summary>
		public  static  ICollection  <FileInfo>  LookupAllInDirectory (Db db, DirectoryInfo dir, SystemView view)
		{
			if (db  ==  null)    throw  new ArgumentNullException ("db");
			if (dir  ==  null)   throw  new ArgumentNullException ("dir");
			if (dir.UID  ==  0)  throw  new ArgumentException ("Invalid directory UID.", "dir");
			if (StRegEnum.IsSingle (view)  ==  false)  throw  new ArgumentOutOfRangeException ("view", view, "Invalid view.");

			Sql <FsFiles>  sql  =  new Sql <FsFiles> (db);

			sql.AddFields (columns);
			if (view  ==  SystemView.Native)
				sql.Where.And (FsFiles.ParentDirectory_LTH,  SqlWhere.Operator.Equal,  dir.UID);
			else
				sql.Where.And (FsFiles.Wow64ParentDirectory_LTH,  SqlWhere.Operator.Equal,  dir.UID);

			List <FileInfo>  files  =  new List <FileInfo>();
			foreach (DataRow r in sql.ExecuteRows().Rows)
			{
				files.Add (new FileInfo (db, r, dir));
			}
			return  files;
		}



		/// <summary>
		/// Selects files whose UID appears in the archive map table through an IN subquery; no
		/// parent is attached to the results.
		/// </summary>
		public  static  ICollection <FileInfo>  LookupAllWithContentsInArchive (Db db)
		{
			if (db  ==  null)  throw  new ArgumentNullException ("db");

			Sql <FsFile7zMap>  archived_files  =  new Sql <FsFile7zMap> (db);
			archived_files.AddField (FsFile7zMap.FileUID_LTH);

      Sql <FsFiles>  sql  =  new Sql <FsFiles> (db);
			sql.AddFields (columns);
			sql.Where.And (FsFiles.UID,  SqlWhere.Operator.In,  archived_files);


			List <FileInfo>  files  =  new List <FileInfo>();
			foreach (DataRow r in sql.ExecuteRows().Rows)
			{
				files.Add (new FileInfo (db, r));
			}
			return  files;
		}



    /// <summary>
    /// A file qualifies with a stored blob or a non-empty archive path; the archive column comes
    /// from the map table that LookupWithConditions joins.
    /// </summary>
    public  static  ICollection <FileInfo>  LookupAllWithCollectedContents (Db db)  {

      return  LookupWithConditions
              (
                db,
                new SqlWhere().And (FsFiles.Contents_LTH,  SqlWhere.Operator.NotEqual,  0)
                              .Or  (FsFile7zMap.PathIn7z_LTH,  SqlWhere.Operator.IsNot,  "")
              )
              ;
    }



    /// <summary>
    /// The left join keeps files with no archive mapping; for them, the path at index
    /// columns.Length (23) reads as an empty string from the null cell.
    /// </summary>
    public  static  ICollection <KeyValuePair <FileInfo, string>>  LookupAllMappingsWithContentsInArchive (Db db)
    {
      if (db  ==  null)  throw  new ArgumentNullException ("db");

      // This join is required becaue query does not work on DataRow's unless default values are supplied
      // In this code columns from different tables do not had default values
      string  test1  =  FsFiles.ToString();
      string  test2  =  FsFile7zMap.ToString();
      
      Sql <FsFiles>  sql  =  new Sql <FsFiles> (db);
      sql.AddFields (columns);
      sql.Join (SqlInst.JoinType.Left,
                FsFile7zMap.FileUID_LTH,
                FsFiles.UID
                );
      sql.AddField (FsFile7zMap.PathIn7z_LTH);

      List <KeyValuePair <FileInfo, string>>  paths  =  new List <KeyValuePair<FileInfo,string>>();
      foreach (DataRow  r  in  sql.ExecuteRows().Rows)
      {
        FileInfo  fileInfo     =  new FileInfo (db, r);
        string    pathInArchive =  r [columns.Length].ToString();
        paths.Add (new KeyValuePair <FileInfo, string> (fileInfo, pathInArchive));
      }
      return  paths;
    }


		/// <summary>
		/// Collect-then-lookup on an unquoted path; failures and files that are not present are
		/// reported only as FileException.
		/// </summary>
		public static FileInfo CollectValue (Db db, string filePath, SystemView view) 
		{
			try
			{
				long uid	=  FileInfoCollector.CollectFileInfo (db, Alvovio.Diag.Framework.WinApi.Path.UnquoteSpaces (filePath), view);

				FileInfo fileInfo	=  Lookup (db, uid);
				if (FsObject.IsPresent (fileInfo))
				{
					return fileInfo;
				}
			}
			catch (Exception)
			{
			}
			throw new FileException("No file");
		}


    /// <summary>
    /// With no database handle or a UID of 0 there is nothing to query, so null is returned; a
    /// database exception also gives null.
    /// </summary>
    public  string  GetPathInArchive ()
    {
      if (_path_in_archive  !=  null)  return  _path_in_archive;

      if ((m_db  ==  null)  ||  (UID  ==  0))  return  null;

      try
      {
        Sql<FsFile7zMap>  sql  =  new Sql<FsFile7zMap> (m_db);
        sql.AddField (FsFile7zMap.PathIn7z_LTH);
        sql.Where.And (FsFile7zMap.FileUID_LTH,  SqlWhere.Operator.Equal,  UID);

        return  sql.ExecuteScalar <string>();
      }
      catch  (DbException)
      {
        return  null;
      }
    }

    
    internal  void  SetPathInArchive (string path)
    {
      // Empty input is stored as null, so a later GetPathInArchive call goes back to the database
      // instead of using the cache.
      _path_in_archive  =  string.IsNullOrEmpty (path) ? null : path;
    }


    public override bool  HasPermissions
    {
      get 
      {      
        // Counts permission-owner rows whose item type is File and whose item UID matches; a
        // failed query leaves the cache null, so the next read queries again.
        if (m_db  !=  null  &&  _has_permissions  ==  null)
        {
          try
          {
            Sql<PermissionsOwner>  perms  =  new Sql<PermissionsOwner> (m_db);
            perms.Where.And (PermissionsOwner.ItemType_LTHD,  SqlWhere.Operator.Equal,  (int)(FileType.File))
                       .And (PermissionsOwner.ItemUID_LTH,  SqlWhere.Operator.Equal,  UID);
            _has_permissions  =  perms.RowCount() > 0;
          }
          catch
          {}
        }
        return  _has_permissions ?? false;
      }
      protected set 
      {
        _has_permissions  =  value;
      }
    }

    
    
    /// <summary>
    /// The in-memory ID and format change first, then UpdateHtml writes only those two columns to
    /// this file's row.
    /// </summary>
    public  void  AddHtml (Db db, Stream htmlStream, Blob.EncodingType streamEncoding)
    {
      byte[]  htmlAsByteArray =  ReadStream(htmlStream);
      ContentsHtmlID          =  Blob.InsertBlob (db, htmlAsByteArray, streamEncoding);
      Format                  |= FsFiles.FormatType.HTML;
      UpdateHtml (db);
    }
    
    /// <summary>
    /// Requires a stream that reports Length; it uses that length as the first buffer size and
    /// grows the buffer when the stream holds more.
    /// </summary>
    private  byte[] ReadStream(Stream stream)
    {      
      byte[] byteArray      =  new byte[stream.Length];            

      int    currentPos     =  0;
      int    bytesReadedNow = 0;      
      while ((bytesReadedNow = stream.Read(byteArray, currentPos, byteArray.Length - currentPos)) > 0)
      {
        currentPos += bytesReadedNow;
        // A full buffer probes one extra byte: -1 means the length was exact, so the buffer is
        // returned without a copy. For example, Length 4 with 6 real bytes reads 4, probes byte 5,
        // doubles to 8, reads 1 more, and the loop ends with 6 bytes copied out.
        if (currentPos == byteArray.Length)
        {
          int nextByte = stream.ReadByte();          
          if (nextByte == -1)  return byteArray;

          // Rezise the array
          byte[] newByteArray = new byte[byteArray.Length * 2];
          Array.Copy(byteArray, newByteArray, byteArray.Length);
          newByteArray[currentPos] = (byte) nextByte;
          byteArray = newByteArray;
          currentPos++;        
        }
      }      
      
      byte[] returnByteArray = new byte[currentPos];
      Array.Copy(byteArray, returnByteArray, currentPos);
      return returnByteArray;
    }        
    
    /// <summary>
    /// Writes the format flags and HTML blob ID to the row whose UID matches, with
    /// DbException.Throw.No passed to Update.
    /// </summary>
    private  void  UpdateHtml (Db db)
    {
      Sql<FsFiles> sql  =  new Sql<FsFiles> (db);
      sql.AddField (FsFiles.FormatTypeI,      (int)Format);
      sql.AddField (FsFiles.ContentsHtml,     ContentsHtmlID);
      sql.Where.And (FsFiles.UID,             SqlWhere.Operator.Equal,  UID);
      sql.Update (DbException.Throw.No);
    }

   

    // Used in the FS-Html generator
    public static ICollection<FileInfo> LookupWithConditions(Db db, SqlWhere clause)
    {
      if(db == null) throw new ArgumentNullException("db");
      if(clause == null) throw new ArgumentNullException("clause");

      // The inner join drops files with no matching directory row; the version and archive joins
      // are left joins, so rows without them still come back.
      Sql <FsFiles>  sql  =  new Sql <FsFiles> (db);
      sql.Join (SqlInst.JoinType.Inner,  FsDirectories.UID,         FsFiles.ParentDirectory_LTH);
      sql.Join (SqlInst.JoinType.Left,   FsFileVersion.FileUIDFK,   FsFiles.UID);
      // Only files that have a parent directory are returned; the version row and the archive
      // mapping are optional.
      sql.Join (SqlInst.JoinType.Left,   FsFile7zMap.FileUID_LTH,   FsFiles.UID);

      sql.AddFields (columns);
      sql.AddFields (DirectoryInfo.columns);
      sql.AddFields (FileVersion.columns);
      sql.AddField (FsFile7zMap.PathIn7z_LTH);

      // The caller's clause replaces the whole WHERE, so it may test any joined table.
      sql.Where = clause;

      List <FileInfo>  files  =  new List <FileInfo>();
      foreach (DataRow r in sql.ExecuteRows().Rows)
      {
        FileInfo      fi  =  new FileInfo (db, r);
        // Row layout: file columns first, then directory columns starting at columns.Length, then
        // version columns, then one archive path column.
        int           col =  columns.Length;
        
        if (DirectoryInfo.IsPresentInRow (r, col))
        {
          // Directory is present in the row, construct it before checking presence of other tables
          DirectoryInfo	 dir  =  new DirectoryInfo (db, r, offset: col);
          fi.Parent =  dir;
        }

        col +=  DirectoryInfo.columns.Length;
        if (FileVersion.IsPresentInRow (r, col))
        {
          // Version is present in the row, construct it
          FileVersion  version  =  new FileVersion (r, col);
          fi.Version  =  version;
        }

        col +=  FileVersion.columns.Length;
        // A row with no mapping gives "", which SetPathInArchive turns into null.
        fi.SetPathInArchive ((r [col] ?? "").ToString ());

        files.Add (fi);
      }

      // A second query with the same joins plus permission owners collects the UIDs of matched
      // files that own permissions, so each file gets its flag without one query per file.
      sql  =  new Sql <FsFiles>  (db);
      sql.Join (SqlInst.JoinType.Inner,  FsDirectories.UID,         FsFiles.ParentDirectory_LTH);
      sql.Join (SqlInst.JoinType.Left,   FsFileVersion.FileUIDFK,   FsFiles.UID);
      sql.Join (SqlInst.JoinType.Left,   FsFile7zMap.FileUID_LTH,   FsFiles.UID);
      sql.Join (SqlInst.JoinType.Left,   PermissionsOwner.ItemUID_LTH, FsFiles.UID);

      sql.AddField (FsFiles.UID);
      sql.Where.And (PermissionsOwner.ItemType_LTHD, SqlWhere.Operator.Equal, (int)(FileType.File));
      sql.Where.And (clause);

      Dictionary<long, bool>  hasPerms  =  new Dictionary<long,bool>();
      foreach (DataRow r in sql.ExecuteRows().Rows)
      {
        // The dictionary absorbs repeated UIDs from files with several permission rows.
        hasPerms [SdConvert.ChangeType <long> (r[0])]  =  true;
      }

      foreach (var f in files)
      {
        // Files missing from the second result are set to false, which caches the answer and
        // avoids the lazy query in HasPermissions.
        f.HasPermissions  =  hasPerms.ContainsKey (f.UID);
      }

      return  files;
    }

    


    // Used in the Permissions-Html generator
    public static ICollection<FileInfo> LookupAllWithPermissions(Db db)
    {
      if(db == null) throw new ArgumentNullException("db");

      Sql <FsFiles>  sql  =  new Sql <FsFiles> (db);
      sql.Join (SqlInst.JoinType.Left,  PermissionsOwner.ItemUID_LTH,   FsFiles.UID);
      sql.Join (SqlInst.JoinType.Inner, FsDirectories.UID,              FsFiles.ParentDirectory_LTH);
      sql.Join (SqlInst.JoinType.Left,   FsFileVersion.FileUIDFK,       FsFiles.UID);
      sql.Join (SqlInst.JoinType.Left,   FsFile7zMap.FileUID_LTH,       FsFiles.UID);

      sql.AddFields (columns);
      sql.AddFields (DirectoryInfo.columns);
      sql.AddFields (FileVersion.columns);
      sql.AddField (FsFile7zMap.PathIn7z_LTH);

      // Filtering on the permission item type keeps only rows that joined a permission owner of
      // type File, so the left join acts like an inner join here.
      sql.Where.And (PermissionsOwner.ItemType_LTHD,  SqlWhere.Operator.Equal,  (int)(FileType.File));

      List <FileInfo>  files  =  new List <FileInfo>();
      foreach (DataRow r in sql.ExecuteRows().Rows)
      {
        FileInfo      fi  =  new FileInfo (db, r);
        int           col =  columns.Length;
        
        if (DirectoryInfo.IsPresentInRow (r, col))
        {
          // Directory is present in the row, construct it before checking presence of other tables
          DirectoryInfo	 dir  =  new DirectoryInfo (db, r, offset: col);
          fi.Parent =  dir;
        }

        col +=  DirectoryInfo.columns.Length;
        if (FileVersion.IsPresentInRow (r, col))
        {
          // Version is present in the row, construct it
          FileVersion  version  =  new FileVersion (r, col);
          fi.Version  =  version;
        }

        col +=  FileVersion.columns.Length;
        fi.SetPathInArchive ((r [col] ?? "").ToString ());

        // Every returned row matched a permission owner, so the flag is set directly.
        fi.HasPermissions  =  true;

        files.Add (fi);
      }

      return  files;
    }
    
       

    // Simple comparison by file system properties
    // Intended for file comparison because data objects were collected by the same procedure
    internal  bool  IsSameAs (FileInfo that)
    {
      // Compares name, short name, size, and creation and modification times with exact string and
      // value equality; access time, attributes and hashes are left out.
      if  (   Name.Equals (that.Name)
          &&  ShortName.Equals (that.ShortName)
          &&  Size == that.Size
          &&  TimeCreated.Equals (that.TimeCreated)
          &&  TimeModified.Equals (that.TimeModified)
          )
      {
        return  true;
      }
      return  false;
    }
    
   
    public override string ToString()
    {
      string  str  =  "{ ";
      // An existing file's name is shown in quotes, a missing one's in brackets; a missing file
      // x.dll with size 0 and no short name begins as { [x.dll] Size=0.
      str  +=  (Exists ? "\"" : "[") + Name + (Exists ? "\"" : "]");
      if (string.IsNullOrEmpty (ShortName) == false)  str += " (" + ShortName + ")";
      str  +=  " Size="     + Size;
      str  +=  " Attr="     + Attributes;
      // Error, reparse tag and blob ID are shown only when they differ from success or zero.
      if (Error != WinError.Success)  str +=  " Error="    +  Error;
      if (ReparseTag != 0)            str +=  " Reparse="  +  ReparseTag;
      if (ContentsID != 0)            str +=  " Blob="     +  ContentsID;
      str  +=  " }";
      return  str;
    }
	}
}
