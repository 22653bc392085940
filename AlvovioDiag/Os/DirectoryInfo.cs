using System;
using System.Collections.Generic;
using System.Data;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.WinApi;

namespace Alvovio.Diag.Os
{
  public class DirectoryInfo : FsObject
  {
    public class DirectoryException : Exception
    {
      public DirectoryException(string reason) : base( reason ) { }
    }

    private string m_path = null;                     // The (normal, non-mapped) path without a canonical prefix. The value held in the Db for this path is always fully prefiex with canonical path prefix.
    private bool? _has_permissions = null;            // This only implies absolute number of owners in the permissions table
    internal DirectoryInfo(long uid, string native_path) : base(native_path, uid) { m_path = native_path; IsComplete = false; }
    internal DirectoryInfo(FsData data, long uid, long parent_uid, long wow64parent_uid, string canonical_path) : base(data.Data, uid, parent_uid, wow64parent_uid) { m_path = canonical_path; IsComplete = false; }
    internal DirectoryInfo(WinError error, long uid, long parent_uid, long wow64parent_uid, string canonical_path) : base(LongPath.GetFilename(canonical_path), error, uid, parent_uid, wow64parent_uid) { m_path = canonical_path; IsComplete = false; }

    /// <summary>
    /// Builds the object from a query row whose fields start at offset, so rows from a join can
    /// hold other columns before these.
    /// </summary>
    internal DirectoryInfo(Db db, DataRow row, DirectoryInfo parent = null, int offset = 0) : base(db, row, parent, offset)
    {
      // Columns 12 and 13 are Path and IsComplete because the row follows the order of the columns
      // array below; reordering that array breaks this constructor.
      m_path = row[offset + 12].ToString();
      this.IsComplete = SdConvert.ChangeType<bool>( row[offset + 13], false );
    }
    public override string NativePath { get { return m_path; } }
    public bool IsComplete { get; private set; }

    public ICollection<DirectoryInfo> GetSubdirs(SystemView view)
    {
      // Only one view at a time is accepted, because native and emulated children hang off
      // different parent columns.
      if (StRegEnum.IsSingle(view) == false)
        throw new ArgumentOutOfRangeException("view", view, "Invalid view.");
      // An object built from collected data rather than a row has no database, so it has no
      // children to list.
      if (m_db == null)
        return new DirectoryInfo[0];
      SqlWhere clause = new SqlWhere();
      if (view == SystemView.Native)
        clause.And(FsDirectories.ParentDirectory_LTH, SqlWhere.Operator.Equal, UID);
      else
        clause.And(FsDirectories.Wow64ParentDirectory_LTH, SqlWhere.Operator.Equal, UID);
      return LookupMultipleItems(clause);
    }

    public ICollection<FileInfo> GetFiles(SystemView view)
    {
      return FileInfo.LookupAllInDirectory(m_db, this, view);
    }
    override public bool HasPermissions
    {
      get
      {
        // The permissions lookup runs at most once per object after it succeeds. Without a
        // database the value is whatever was last set, or false.
        if (m_db != null && _has_permissions == null)
        {
          try
          {
            Sql<PermissionsOwner> pos = new Sql<PermissionsOwner>(m_db);
            // Item type 2 marks directory entries in the permissions table; the same value is used
            // by the bulk lookups below.
            pos.Where.
                 And(PermissionsOwner.ItemType_LTHD, SqlWhere.Operator.Equal, 2).
                 And(PermissionsOwner.ItemUID_LTH, SqlWhere.Operator.Equal, UID);
            _has_permissions = (pos.RowCount() > 0);
          }
          catch { }
        }
        // A failed permissions query leaves the cache null, so it reports false and the query is
        // tried again on the next read.
        return (bool)(_has_permissions == null ? false : _has_permissions);
      }
      protected set
      {
        _has_permissions = value;
      }
    }

    internal void Store(Db db)
    {
      Sql<FsDirectories> query = new Sql<FsDirectories>(db);
      query.AddField(FsDirectories.UID, UID);
      query.AddField(FsDirectories.ParentDirectory_LTH, ParentUID);
      query.AddField(FsDirectories.Wow64ParentDirectory_LTH, Wow64ParentUID);
      query.AddField(FsDirectories.Path_LTH, NativePath);
      query.AddField(FsDirectories.Name_LTH, Name);
      query.AddField(FsDirectories.ShortName_LTH, ShortName);
      query.AddField(FsDirectories.TimeCreated_LTH, TimeCreated);
      query.AddField(FsDirectories.TimeAccessed_LTH, TimeAccessed);
      query.AddField(FsDirectories.TimeModified_LTH, TimeModified);
      query.AddField(FsDirectories.Attributes_LTH, (int)Attributes);
      query.AddField(FsDirectories.ReparseTag_LTH, (int)ReparseTag);
      // Stores every collected field as one new row. Path is written as held in m_path, so callers
      // must pass the form the database expects.
      query.AddField(FsDirectories.IsComplete_LTHD, IsComplete);
      query.AddField(FsDirectories.Exists_LTHD, Exists);
      query.AddField(FsDirectories.Error_LTHD, (int)Error);
      query.Insert();
    }
    /// <summary>
    /// A row is taken to hold a directory when the UID column at offset is not empty, as with an
    /// outer join that found no match.
    /// </summary>
    internal static bool IsPresentInRow(DataRow row, int offset) { return !string.IsNullOrEmpty(row[offset].ToString()); }

    public static DirectoryInfo Lookup(Db db, long uid, DirectoryInfo parent = null)
    {
      return LookupSingleItem(db, new SqlWhere().And(FsDirectories.UID, SqlWhere.Operator.Equal, uid), parent);
    }
    static private DirectoryInfo LookupSingleItem(Db db, SqlWhere clause, DirectoryInfo parent = null)
    {
      if (db == null)
        throw new ArgumentNullException("db");
      Sql<FsDirectories> query = new Sql<FsDirectories>(db);
      query.AddFields(DirectoryInfo.columns);
      query.Where = clause;
      // Only the first row is used. When several entries match, for example a long and a short
      // name, which one wins depends on row order.
      foreach (DataRow row in query.ExecuteRows().Rows)
        return new DirectoryInfo(db, row, parent, 0);
      return null;
    }
    private ICollection<DirectoryInfo> LookupMultipleItems(SqlWhere clause)
    {
      Sql<FsDirectories> query = new Sql<FsDirectories>(m_db);
      query.AddFields(DirectoryInfo.columns);
      query.Where = clause;
      List<DirectoryInfo> dirs = new List<DirectoryInfo>();
      foreach (DataRow row in query.ExecuteRows().Rows)
        dirs.Add(new DirectoryInfo(m_db, row, this));
      return dirs;
    }

    /// <summary>
    /// Lookup a canonical dir given its canonical path.  Returns Null if not found.
    /// </summary>
    /// <param name="db"></param>
    /// <param name="bare_path"></param>
    /// <param name="view"></param>
    /// <returns></returns>
    public static DirectoryInfo LookupByPath(Db db, string bare_path, SystemView view)
    {
      if (db == null)
        throw new ArgumentNullException("db");
      if (bare_path == null)
        throw new ArgumentNullException("bare_path");
      if (StRegEnum.IsSingle(view) == false)
        throw new ArgumentOutOfRangeException("view", view, "Invalid view.");
      if (bare_path == "")
        return null;

      // Native lookups try an exact path match first and walk the chain only when that fails.
      // Emulated lookups always walk, since the stored path belongs to the native view.
      if (view == SystemView.Native)
      {
        DirectoryInfo dir = LookupSingleItem(db, new SqlWhere().And(FsDirectories.Path_LTH, SqlWhere.Operator.IsEqualNoCase, bare_path));
        if (dir == null)
          dir = FollowDirChain(db, bare_path, SystemView.Native);
        return dir;
      }
      else
      {
        return FollowDirChain(db, bare_path, SystemView.Emulated);
      }
    }
    /// <summary>
    /// Resolves a path one folder at a time from the root. For example, "C:\A\B" looks up root "C:"
    /// with parent 0, then A under it, then B under A. Any missing level yields null.
    /// </summary>
    static private DirectoryInfo FollowDirChain(Db db, string bare_path, SystemView view)
    {
      string parent_path = LongPath.GetDirectory_NoPrefix(bare_path);
      string folder = LongPath.GetFilename(bare_path);
      if (string.IsNullOrEmpty(parent_path))          // We got to the actual root?
      {
        SqlWhere clause = new SqlWhere();
        // Roots are stored with parent 0, so the root is matched by that and by its full path
        // text.
        clause.And(FsDirectories.ParentDirectory_LTH, SqlWhere.Operator.Equal, (long)0);
        clause.And(FsDirectories.Path_LTH, SqlWhere.Operator.IsEqualNoCase, bare_path);
        return LookupSingleItem(db, clause);
      }
      else
      {
        DirectoryInfo parent = FollowDirChain(db, parent_path, view);
        if (parent == null)
          return null;
        else
          return LookupByName(db, parent, folder, view);
      }
    }
    /// <summary>
    /// Lookup a directory given its parent directory object and its own name or short name.  Returns Null if not found.
    /// </summary>
    /// <param name="db"></param>
    /// <param name="parent_dir">A null value means the path-lookup was pointed to a root-directory directly.  
    /// A DatabaseException is thrown if this parent value is unambiguously invalid relative to the name field.</param>
    /// <param name="name">The directory's own name</param>
    /// <param name="view"></param>
    /// <returns></returns>
    public static DirectoryInfo LookupByName(Db db, DirectoryInfo parent_dir, string name, SystemView view)
    {
      if (db == null)
        throw new ArgumentNullException("db");
      if (name == null)
        throw new ArgumentNullException("name");
      if (StRegEnum.IsSingle(view) == false)
        throw new ArgumentOutOfRangeException("view", view, "Invalid view.");
      if (name == "")
        return null;

      // A null parent maps to 0, the parent value that roots carry.
      long parent_uid = parent_dir == null ? 0 : parent_dir.UID;

      // A folder can have up to two DB entries.
      // One entry for the "long" name for the folder
      // one entry for the 8.3.1 name for the folder (which can collide with a long name of another folder in the same parent!)
      // We already know the parent,  so the arg-list is the long name + dir-UID
      // We might also know the 8.3 name + dir-UID  By convention this short name will be upper-case.

      SqlWhere clause = new SqlWhere();
      SqlWhere name_clause = new SqlWhere();
      name_clause.And(FsDirectories.Name_LTH, SqlWhere.Operator.IsEqualNoCase, name);
      // The name may match either the long or the 8.3 name. The OR is nested so that the parent
      // condition applies to both.
      name_clause.Or(new SqlWhere().And(FsDirectories.ShortName_LTH, SqlWhere.Operator.IsEqualNoCase, name));
      if (view == SystemView.Native)
      {
        clause.And(FsDirectories.ParentDirectory_LTH, SqlWhere.Operator.Equal, parent_uid);
        clause.And(name_clause);
      }
      else
      {
        clause.And(FsDirectories.Wow64ParentDirectory_LTH, SqlWhere.Operator.Equal, parent_uid);
        clause.And(name_clause);
      }
      return LookupSingleItem(db, clause);
    }

    /// <summary>
    /// Collects the registry value and the directory it names into the database if they are not
    /// there yet, then reads them back. Any failure or absence ends in a FileException, never null.
    /// </summary>
    public static DirectoryInfo LookupFromRegistryValue(Db db, string keyPath, string valueName, SystemView view)
    {
      RegistryCollector regCol = new RegistryCollector(db);
      FileInfoCollector fileCol = new FileInfoCollector(db);
      try
      {
        long regUID = regCol.CollectValue(keyPath, valueName, view);
        StRegValue regVal = StRegValue.Lookup(db, regUID);

        if (StRegValue.IsPresent(regVal))
        {
          // Quotes around a path that contains spaces are removed before the path is resolved.
          long fileUID = fileCol.CollectDirectoryInfo(Path.UnquoteSpaces(regVal.Value), view);
          DirectoryInfo dir = DirectoryInfo.Lookup(db, fileUID);
          if (FsObject.IsPresent(dir))
            return dir;
        }
      }
      catch (Exception)
      {
      }
       
      throw new FileInfo.FileException("No directory");
    }


    /// <summary>
    /// By definition,  a root path is a directory path which (native or emulated) has no parent.
    /// </summary>
    /// <param name="db"></param>
    /// <returns></returns>
    public static ICollection<DirectoryInfo> LookupAllRoots(Db db)
    {
      // A null database gives an empty list here, whereas the other lookups throw.
      if (db == null)
        return new DirectoryInfo[] { };

      Sql<FsDirectories> query = new Sql<FsDirectories>(db);
      query.AddFields(DirectoryInfo.columns);
      query.Where.And(FsDirectories.ParentDirectory_LTH, SqlWhere.Operator.Equal, (long)0);
      List<DirectoryInfo> items = new List<DirectoryInfo>();
      foreach (DataRow row in query.ExecuteRows().Rows)
        items.Add(new DirectoryInfo(db, row, null));
      return items;
    }

    public static string LookupPath(Db db, long uid)
    {
      Sql<FsDirectories> query = new Sql<FsDirectories>(db);
      query.AddField(FsDirectories.Path_LTH);
      query.Where.And(FsDirectories.UID, SqlWhere.Operator.Equal, uid);
      foreach (DataRow row in query.ExecuteRows().Rows)
        return row[0].ToString();
      return null;
    }

    /// <summary>
    /// Returns all entries that matches the given SQL clause.  Items are sorted in no particular sequence.  This may return and empty collection.
    /// </summary>
    /// <param name="db"></param>
    /// <param name="clause">May not be null.</param>
    /// <returns></returns>
    public static ICollection<DirectoryInfo> LookupWithConditions(Db db, SqlWhere clause)
    {
      if (db == null)
        throw new ArgumentNullException("db");
      if (clause == null)
        throw new ArgumentNullException("clause");

      // The first query loads the matching directories. The second finds which of them have
      // permission owners, so that HasPermissions is set for all of them without one query per
      // item.
      Sql<FsDirectories> query1 = new Sql<FsDirectories>(db);
      query1.AddFields(DirectoryInfo.columns);
      query1.Where = clause;
      List<DirectoryInfo> infos = new List<DirectoryInfo>();
      foreach (DataRow row in query1.ExecuteRows().Rows)       
        infos.Add(new DirectoryInfo(db, row, null));    // We do not inflate any parent info

      Sql<FsDirectories> query2 = new Sql<FsDirectories>(db);
      query2.Join(SqlInst.JoinType.InnerJoin, PermissionsOwner.ItemUID_LTH, FsDirectories.UID);
      query2.AddField(FsDirectories.UID);
      query2.Where.And(PermissionsOwner.ItemType_LTHD, SqlWhere.Operator.Equal, 2);
      // The same clause is applied on the joined query so that both sets cover the same
      // directories.
      query2.Where.And(clause);
      Dictionary<long, bool> hash = new Dictionary<long, bool>();
      foreach (DataRow row in query2.ExecuteRows().Rows)
        hash[SdConvert.ChangeType<long>(row[0])] = true;

      foreach (DirectoryInfo info in infos)
        info.HasPermissions = hash.ContainsKey(info.UID);

      return infos;
    }

    public static ICollection<DirectoryInfo> LookupAllWithPermissions(Db db)
    {
      if (db == null)
        throw new ArgumentNullException("db");
      Sql<FsDirectories> query = new Sql<FsDirectories>(db);
      query.Join(SqlInst.JoinType.InnerJoin, PermissionsOwner.ItemUID_LTH, FsDirectories.UID);
      query.AddFields(DirectoryInfo.columns);
      query.Where.And(PermissionsOwner.ItemType_LTHD, SqlWhere.Operator.Equal, 2);
      List<DirectoryInfo> infos = new List<DirectoryInfo>();
      // The inner join can yield one row per permission owner, so the same directory may appear
      // more than once.
      foreach (DataRow row in query.ExecuteRows().Rows)
      {
        DirectoryInfo info = new DirectoryInfo(db, row, null);    // We do not inflate any parent info
        info.HasPermissions = true;
        infos.Add(info);
      }
      return infos;
    }

   /// <summary>
   /// The order here fixes the row indexes read by the DataRow constructor, including 12 and 13.
   /// </summary>
   internal static Field[] columns = new Field[]
      {
        FsDirectories.UID,
        FsDirectories.ParentDirectory_LTH,
        FsDirectories.Wow64ParentDirectory_LTH,
        FsDirectories.Name_LTH,
        FsDirectories.ShortName_LTH,
        FsDirectories.TimeCreated_LTH,
        FsDirectories.TimeAccessed_LTH,
        FsDirectories.TimeModified_LTH,
        FsDirectories.Attributes_LTH,
        FsDirectories.ReparseTag_LTH,
        FsDirectories.Exists_LTHD,
        FsDirectories.Error_LTHD,
        FsDirectories.Path_LTH,
        FsDirectories.IsComplete_LTHD,
      };

  }
}
