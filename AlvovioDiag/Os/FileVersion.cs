using System;
using System.Data;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
  /// <summary>
  /// Version resource of a collected file (FsFileVersion row).
  /// </summary>
  public class FileVersion
  {
    /// <summary>
    /// Stands for a file without a version resource; every string is empty.
    /// </summary>
    public static readonly FileVersion None = new FileVersion(0, null);

    /// <summary>
    /// Order of the columns read by the DataRow constructor.
    /// </summary>
    internal static Field[] columns = new Field[]
      {
        FsFileVersion.FileUIDFK,
        FsFileVersion.FileVersion_LTH,
        FsFileVersion.ProductVersion_LTH,
        FsFileVersion.ProductName_LTH,
        FsFileVersion.CompanyName_LTH,
        FsFileVersion.FileDescription_LTH,
        FsFileVersion.Comments_LTH,
      };

    private FileVersion(long file_uid, FileSystem.VersionInfo info)
    {
      FileUID = file_uid;
      Version = info == null ? "" : info.FileVersion;
      ProductVersion = info == null ? "" : info.ProductVersion;
      ProductName = info == null ? "" : info.ProductName;
      CompanyName = info == null ? "" : info.CompanyName;
      Description = info == null ? "" : info.FileDescription;
      Comments = info == null ? "" : info.Comments;
    }

    /// <summary>
    /// Reads the columns of the columns array starting at offset.
    /// </summary>
    internal FileVersion(DataRow row, int offset)
    {
      FileUID = SdConvert.ChangeType<long>(row[offset + 0], 0);
      Version = row[offset + 1].ToString();
      ProductVersion = row[offset + 2].ToString();
      ProductName = row[offset + 3].ToString();
      CompanyName = row[offset + 4].ToString();
      Description = row[offset + 5].ToString();
      Comments = row[offset + 6].ToString();
    }

    public long FileUID { get; private set; }
    /// <summary>
    /// The file version string of the resource, e.g. "12.1.671.4971".
    /// </summary>
    public string Version { get; private set; }
    public string ProductVersion { get; private set; }
    public string ProductName { get; private set; }
    public string CompanyName { get; private set; }
    public string Description { get; private set; }
    public string Comments { get; private set; }

    /// <summary>
    /// Reads the version resource of the file at the native path path; null when it has none.
    /// </summary>
    internal static FileVersion GetFileVersion(string path, long uid)
    {
      try
      {
        // The path is already native, so redirection is turned off where it exists.
        FileSystem.VersionInfo info = FileSystem.GetVersionInfo(path, Environment.Is64BitOperatingSystem);
        if (info != null)
          return new FileVersion(uid, info);
      }
      catch (Exception)
      {
      }
      return null;
    }

    internal void Store(Db db)
    {
      Sql<FsFileVersion> sql = new Sql<FsFileVersion>(db);
      sql.AddField(FsFileVersion.FileUIDFK, FileUID);
      sql.AddField(FsFileVersion.FileVersion_LTH, Version);
      sql.AddField(FsFileVersion.ProductVersion_LTH, ProductVersion);
      sql.AddField(FsFileVersion.ProductName_LTH, ProductName);
      sql.AddField(FsFileVersion.CompanyName_LTH, CompanyName);
      sql.AddField(FsFileVersion.FileDescription_LTH, Description);
      sql.AddField(FsFileVersion.Comments_LTH, Comments);
      sql.Insert(DbException.Throw.No);
    }

    /// <summary>
    /// The version stored for the file row file_uid, or None.
    /// </summary>
    public static FileVersion Lookup(Db db, long file_uid)
    {
      if (db == null)
        throw new ArgumentNullException("db");
      Sql<FsFileVersion> sql = new Sql<FsFileVersion>(db);
      sql.AddFields(columns);
      sql.Where.And(FsFileVersion.FileUIDFK, SqlWhere.Operator.Equal, file_uid);
      foreach (DataRow row in sql.ExecuteRows().Rows)
        return new FileVersion(row, 0);
      return None;
    }

    /// <summary>
    /// A row from an outer join holds a version when the key column at offset is not empty.
    /// </summary>
    internal static bool IsPresentInRow(DataRow row, int offset)
    {
      return !string.IsNullOrEmpty(row[offset].ToString());
    }

    public override string ToString()
    {
      return Version;
    }
  }
}
