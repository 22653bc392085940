using System;
using System.Collections.Generic;
using System.Data;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;


namespace Alvovio.Diag.Os
{
  public class TextFileInfo
  {
    // Lookup field must be first of all the "selected" columns, i.e. column index zero.
    private static Field[] columns = { TextFiles.FileUID_LTH, TextFiles.Product_LTH, TextFiles.Description_LTH, TextFiles.Misc_LTH, TextFiles.Groups_LTH };

    // Private Initializer from a regular pull of the database
    // This will list all the collections which corresponds to a single FileEntry
    private TextFileInfo(Db db, DataRow row)
    {
      // Save off fileInfo that's referenced here
      long value = SdConvert.ChangeType<long>(row[0], 0);
      // A file UID of 0 marks an orphan row; FileEntry stays null and Store writes it back as 0.
      if (value != 0)
      {
        FileEntry = FileInfo.Lookup(db, value);
      }

      Product = row[1].ToString();
      Description = row[2].ToString();
      Misc = row[3].ToString();
      Groups = row[4].ToString();
    }

    // Initializer for use in collectors ONLY
    internal TextFileInfo(Db db, long fileUid, string product, string description, string misc, List<string> groups)
    {
      // Save off fileEntry that's referenced here
      FileEntry = FileInfo.Lookup(db, fileUid);

      // Nulls become empty strings so the duplicate check in Store compares equal values instead
      // of null against the empty text read back from the database.
      Product = (product == null) ? "" : product;
      Description = (description == null) ? "" : description;
      Misc = (misc == null) ? "" : misc;
      // Groups are flattened to one comma-joined string, e.g. ["a","b"] becomes "a,b"; a group
      // name containing a comma cannot be split back.
      Groups = (groups == null) ? "" : SdConvert.FromList(groups, ",");
    }

    // Debug accessors to the read-only dataset
    public FileInfo FileEntry { get; private set; }
    public string Product { get; private set; }
    public string Description { get; private set; }
    public string Misc { get; private set; }
    public string Groups { get; private set; }

    // Store an instance of the DataRow object.
    internal void Store(Db db)
    {
      // For an orphan entry uid is 0, and Lookup throws on 0, so storing an orphan raises instead
      // of inserting.
      long uid = (FileEntry == null) ? 0 : FileEntry.UID;

      List<TextFileInfo> _infos = TextFileInfo.Lookup(db, uid);
      foreach (TextFileInfo _info in _infos)
      {
        // An identical row for the same file is not inserted again, so repeated collection of one
        // file adds no duplicates.
        if (_info.Product == this.Product &&
            _info.Description == this.Description &&
            _info.Misc == this.Misc &&
            _info.Groups == this.Groups)
        {
          // This TextFileInfo already exists
          return;
        }
      }

      Sql<TextFiles> sql = new Sql<TextFiles>(db);
      sql.AddField(TextFiles.FileUID_LTH, uid);
      sql.AddField(TextFiles.Product_LTH, Product);
      sql.AddField(TextFiles.Description_LTH, Description);
      sql.AddField(TextFiles.Misc_LTH, Misc);
			sql.AddField(TextFiles.Groups_LTH, Groups);
      // Failures throw DbException, which Insert in TextFileCollector swallows.
      sql.Insert(DbException.Throw.Always);
    }

    public static List<TextFileInfo> Lookup(Db db, long uid)
    {
      List<TextFileInfo> list_of_entries = new List<TextFileInfo>();
      
      if (db == null)
      {
        throw new ArgumentNullException("db");
      }
      if (uid == 0)
      {
         throw new ArgumentOutOfRangeException("uid", uid, "Invalid UID.");
      }

      Sql<TextFiles> sql = new Sql<TextFiles>(db);
      sql.AddFields(columns);
      sql.Where.And(TextFiles.FileUID_LTH, SqlWhere.Operator.Equal, uid);
      DataRowCollection rows = sql.ExecuteRows(DbException.Throw.Always).Rows;
      foreach (DataRow row in rows)
      {
        list_of_entries.Add(new TextFileInfo(db, row));
      }   

      return list_of_entries;
    }

    public static ICollection<TextFileInfo> LookupAll(Db db)
    {
      if (db == null)
      {
        throw new ArgumentNullException("db");
      }

      Sql<TextFiles> sql = new Sql<TextFiles>(db);
      sql.AddFields(columns);
      List<TextFileInfo> entries = new List<TextFileInfo>();
      DataRowCollection rows = sql.ExecuteRows(DbException.Throw.Always).Rows;
      foreach (DataRow row in rows)
      {
        entries.Add(new TextFileInfo(db, row));
      }
      return entries;
    }
  }
}
