using System;
using System.Collections.Generic;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;


namespace Alvovio.Diag.Os
{
  //
  // Directory entry used by the script for file collection.
  //
  public class TextFileCollector
  {
    public string Path { get; set; }
    public string Product { get; set; }
    public string Description { get; set; }
    public SystemView View { get; set; }
    public FsFiles.FormatType Format { get; set; }
    public uint SizeLimit { get; set; }
    public FileInfoCollector.SizeExceededAction ActionIfOversize { get; set; }
    public string Misc { get; set; }
    public List<string> Groups { get; set; }

    public TextFileCollector()
    {
      Format = FsFiles.FormatType.Raw;
      // 0x7FFFFFFF is int.MaxValue, so by default no realistic file exceeds the limit even though
      // SizeLimit is a uint.
      SizeLimit = 0x7FFFFFFF;
      ActionIfOversize = FileInfoCollector.SizeExceededAction.Head;
    }

    internal TextFileCollector(ScTextFile scTextFile, FileInfo fileInfo) : this()
    {
      Path = fileInfo.NativePath;
      View = SystemView.Native;
      Set(scTextFile);
    }

    internal TextFileCollector(ScTextFile scTextFile, string file_expanded)
      : this()
    {
      Path = file_expanded;
      View = scTextFile.SystemView;
      Set(scTextFile);
    }

    private void Set(ScTextFile scTextFile)
    {
      Product = scTextFile.Product;
      Description = scTextFile.Description;
      Format = scTextFile.Format;
      SizeLimit = scTextFile.SizeLimit;
      ActionIfOversize = scTextFile.ActionIfOversize;
      // The list is shared with the script entry, not copied; later changes to either are seen by
      // both.
      Groups = scTextFile.Groups;
    }

    // For unit testing and simple usage
    public TextFileCollector(string path) : this()
    {
      Path = path;
    }

    public TextFileCollector(string path, SystemView view, FsFiles.FormatType format = FsFiles.FormatType.Raw) : this()
    {
      Path = path;
      View = view;
      Format = format;
    }

    //
    // Collects this text file into the database.
    //
    public long Collect(Db db, FileInfoCollector collector)
    {
      if (collector == null)
      {
        collector = new FileInfoCollector(db);
      }

      // A uid of 0 means no file row was recorded; Insert then skips the text file details.
      long uid = collector.CollectFileContents(Path, View, Format, SizeLimit, ActionIfOversize);

      Insert(db, uid);

      return uid;
    }

    // For internal use: directories already have full path so we don't need to substitute variables.
    public long Collect(Db db, FileInfoCollector collector, long directory_uid)
    {
      DirectoryInfo di = DirectoryInfo.Lookup(db, directory_uid, null);
      if (di == null)
      {
        throw new ArgumentException("Requested directory UID not present in database.");
      }

      // Path is overwritten in place, so calling this overload twice on one instance prefixes the
      // directory twice.
      Path = System.IO.Path.Combine(di.NativePath, Path);
      // The combined path is a native directory path, so the view is forced to Native whatever was
      // set before.
      View = SystemView.Native;

      return Collect(db, collector);
    }

    // Insert information about the text of the file
    private void Insert(Db db, long fileUid)
    {
      // Details are only stored against a real file row; uid 0 would be rejected by
      // TextFileInfo.Lookup.
      if (fileUid != 0)
      {
        try
        {
          TextFileInfo tfi = new TextFileInfo(db, fileUid, Product, Description, Misc, Groups);
          tfi.Store(db);
        }
        catch (DbException)
        {
          // The database probably isn't the newest version that supports this feature.
          // Proceed without including this cmd entry.
        }
      }
    }

    public static long Collect(Db db, FileInfoCollector collector, TextFileCollector textFileCollector)
    {
      return textFileCollector.Collect(db, collector);
    }

    public static long Collect(Db db, FileInfoCollector collector, long directory_uid, TextFileCollector textFileCollector)
    {
      return textFileCollector.Collect(db, collector, directory_uid);
    }

    //
    // Returns the contents of the file as a string
    //
    public static string GetFile(Db db, long fileId, FsFiles.FormatType format = FsFiles.FormatType.Raw)
    {
      Blob blob = GetFileData(db, fileId, format);
      return blob == null ? null : blob.ToString();
    }

    //
    // Returns the contents of the file as a blob
    //
    public static Blob GetFileData(Db db, long fileId, FsFiles.FormatType format = FsFiles.FormatType.Raw)
    {
      FileInfo fileInfo = null;
      fileInfo = FileInfo.Lookup(db, fileId);

      // FileInfo.Lookup is dereferenced directly, so an unknown fileId fails here rather than
      // returning null.
      if (fileInfo.AreContentsCollected)
      {
        // Html selects the separately stored HTML rendering; every other format reads the raw
        // contents blob.
        long uid = (format == FsFiles.FormatType.Html) ? fileInfo.ContentsHtmlID : fileInfo.ContentsID;
        return Blob.GetBlob(db, uid);
      }

      throw new FileInfo.FileException("Invalid content");
    }
  }
}
