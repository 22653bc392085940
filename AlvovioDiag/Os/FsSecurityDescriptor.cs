using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.AccessControl;
using System.Security.Principal;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
  /// <summary>
  /// Kind of item a PermissionsOwner row belongs to.
  /// </summary>
  public enum FileType
  {
    File = 1,
    Directory = 2,
    RegKey = 3
  }

  /// <summary>
  /// Collected security descriptor (owner, group and access list) of one item, stored in
  /// PermissionsOwner in SDDL form.
  /// </summary>
  public abstract class ItemSecurityDescriptor
  {
    private CommonSecurityDescriptor m_descriptor;

    protected ItemSecurityDescriptor(long uid, bool is_container, string sddl)
    {
      UID = uid;
      Sddl = sddl;
      m_descriptor = new CommonSecurityDescriptor(is_container, false, sddl);
    }

    public long UID { get; private set; }

    public string Sddl { get; private set; }

    /// <summary>
    /// SID of the owner, or "" when the descriptor has none.
    /// </summary>
    public string Owner
    {
      get { return m_descriptor.Owner == null ? "" : m_descriptor.Owner.Value; }
    }

    /// <summary>
    /// One line per access entry, e.g. "Allow S-1-5-32-544 0x001F01FF (inherited)".
    /// </summary>
    public ICollection<string> GetPermissions()
    {
      List<string> permissions = new List<string>();
      if (m_descriptor.DiscretionaryAcl == null)
        return permissions;
      foreach (GenericAce ace in m_descriptor.DiscretionaryAcl)
      {
        QualifiedAce qace = ace as QualifiedAce;
        if (qace == null)
          continue;
        permissions.Add((qace.AceQualifier == AceQualifier.AccessDenied ? "Deny " : "Allow ") +
          qace.SecurityIdentifier.Value + " 0x" + qace.AccessMask.ToString("X8") +
          (qace.IsInherited ? " (inherited)" : ""));
      }
      return permissions;
    }

    /// <summary>
    /// True when the access list grants the account or group sid every right in rights and
    /// denies it none of them. A descriptor without an access list grants everything.
    /// </summary>
    protected bool CheckRights(int rights, string sid)
    {
      if (m_descriptor.DiscretionaryAcl == null)
        return true;
      SecurityIdentifier account;
      try
      {
        account = new SecurityIdentifier(sid);
      }
      catch (ArgumentException)
      {
        return false;
      }
      int allowed = 0;
      foreach (GenericAce ace in m_descriptor.DiscretionaryAcl)
      {
        QualifiedAce qace = ace as QualifiedAce;
        if (qace == null || qace.SecurityIdentifier != account)
          continue;
        // Entries that only apply to children say nothing about the item itself.
        if ((qace.AceFlags & AceFlags.InheritOnly) != 0)
          continue;
        if (qace.AceQualifier == AceQualifier.AccessDenied && (qace.AccessMask & rights) != 0)
          return false;
        if (qace.AceQualifier == AceQualifier.AccessAllowed)
          allowed |= qace.AccessMask;
      }
      return (allowed & rights) == rights;
    }

    /// <summary>
    /// Stores the descriptor of an item once; a second call for the same item keeps the first
    /// row.
    /// </summary>
    protected static void Store(Db db, FileType type, long uid, ObjectSecurity security)
    {
      Sql<PermissionsOwner> exists = new Sql<PermissionsOwner>(db);
      exists.Where.And(PermissionsOwner.ItemType_LTHD, SqlWhere.Operator.Equal, (int)type)
                  .And(PermissionsOwner.ItemUID_LTH, SqlWhere.Operator.Equal, uid);
      if (exists.RowCount() > 0)
        return;

      IdentityReference owner = security.GetOwner(typeof(SecurityIdentifier));
      IdentityReference group = security.GetGroup(typeof(SecurityIdentifier));
      Sql<PermissionsOwner> sql = new Sql<PermissionsOwner>(db);
      sql.AddField(PermissionsOwner.ItemUID_LTH, uid);
      sql.AddField(PermissionsOwner.ItemType_LTHD, (int)type);
      sql.AddField(PermissionsOwner.Owner_LTH, owner == null ? "" : owner.Value);
      sql.AddField(PermissionsOwner.Group_LTH, group == null ? "" : group.Value);
      sql.AddField(PermissionsOwner.Sddl_LTH, security.GetSecurityDescriptorSddlForm(AccessControlSections.Owner | AccessControlSections.Group | AccessControlSections.Access));
      sql.Insert(DbException.Throw.Yes);
    }

    /// <summary>
    /// The stored SDDL of an item, or null when none was collected.
    /// </summary>
    protected static string LookupSddl(Db db, FileType type, long uid)
    {
      Sql<PermissionsOwner> sql = new Sql<PermissionsOwner>(db);
      sql.AddField(PermissionsOwner.Sddl_LTH);
      sql.Where.And(PermissionsOwner.ItemType_LTHD, SqlWhere.Operator.Equal, (int)type)
               .And(PermissionsOwner.ItemUID_LTH, SqlWhere.Operator.Equal, uid);
      foreach (System.Data.DataRow row in sql.ExecuteRows().Rows)
        return row[0].ToString();
      return null;
    }
  }

  /// <summary>
  /// Security descriptor of a collected file.
  /// </summary>
  public class FileSecurityDescriptor : ItemSecurityDescriptor
  {
    private FileSecurityDescriptor(long uid, string sddl) : base(uid, false, sddl) { }

    /// <summary>
    /// Reads the security descriptor of the file at path and stores it for the file row uid.
    /// Returns false when it cannot be read.
    /// </summary>
    public static bool Collect(Db db, long uid, string path, bool disable_wow64)
    {
      try
      {
        Store(db, FileType.File, uid, Permissions.GetFileSecurity(path, disable_wow64));
        return true;
      }
      catch (Win32Exception)
      {
      }
      return false;
    }

    /// <summary>
    /// The descriptor collected for the file row uid, or null.
    /// </summary>
    public static FileSecurityDescriptor Lookup(Db db, long uid)
    {
      string sddl = LookupSddl(db, FileType.File, uid);
      return sddl == null ? null : new FileSecurityDescriptor(uid, sddl);
    }

    public bool CheckPermissions(FileSystemRights rights, string sid)
    {
      return CheckRights((int)rights, sid);
    }
  }

  /// <summary>
  /// Security descriptor of a collected directory.
  /// </summary>
  public class DirectorySecurityDescriptor : ItemSecurityDescriptor
  {
    private DirectorySecurityDescriptor(long uid, string sddl) : base(uid, true, sddl) { }

    /// <summary>
    /// Reads the security descriptor of the directory at path and stores it for the directory
    /// row uid. Returns false when it cannot be read.
    /// </summary>
    public static bool Collect(Db db, long uid, string path, bool disable_wow64)
    {
      try
      {
        Store(db, FileType.Directory, uid, Permissions.GetFileSecurity(path, disable_wow64));
        return true;
      }
      catch (Win32Exception)
      {
      }
      return false;
    }

    /// <summary>
    /// The descriptor collected for the directory row uid, or null.
    /// </summary>
    public static DirectorySecurityDescriptor Lookup(Db db, long uid)
    {
      string sddl = LookupSddl(db, FileType.Directory, uid);
      return sddl == null ? null : new DirectorySecurityDescriptor(uid, sddl);
    }

    public bool CheckPermissions(FileSystemRights rights, string sid)
    {
      return CheckRights((int)rights, sid);
    }
  }
}
