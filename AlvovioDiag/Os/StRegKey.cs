using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Represents a registry key.
	/// All attributes are immutable (read-only)
	/// </summary>
	public class StRegKey
	{
		private Db m_db;

		internal StRegKey(Framework.Win.RegKey key,
						long parent_uid,
						long wow64parent_uid,
						long link_uid,
						string wow64_name,
						string symlink,
						RegLinkType link_type,
						bool all_subkeys_collected,
						bool all_values_collected)
			: this(key.Path, key.LastModifiedTime, parent_uid, wow64parent_uid, link_uid, wow64_name, symlink, link_type, all_subkeys_collected, all_values_collected)
		{
		}

		internal StRegKey(RegPath path,
						DateTime timestamp,
						long parent_uid,
						long wow64parent_uid,
						long link_uid,
						string wow64_name,
						string symlink,
						RegLinkType link_type,
						bool all_subkeys_collected,
						bool all_values_collected)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			if (string.IsNullOrEmpty(wow64_name))
			{
				wow64_name = path.Name;
			}
			if (symlink == null)
			{
				symlink = "";
			}
			// UID is the path hash, so two keys with the same path always share a UID, and Store
			// inserts a row keyed on it.
			UID = path.Hash;
			LinkUID = link_uid;
			ParentUID = parent_uid;
			Wow64ParentUID = wow64parent_uid;
			Path = path;
			Wow64Name = wow64_name;
			LastModifiedTime = timestamp;
			Symlink = symlink;
			LinkType = link_type;
			AllSubkeysCollected = all_subkeys_collected;
			AllValuesCollected = all_values_collected;
			Exists = true;
			Error = WinError.Success;
			TraversedPath = path;
			
			m_db = null;	// primarily for making future code changes easier
		}

		/// <summary>
		/// LinkUID is set to this key's own hash, so IsValidLink is false and subkey lookups use
		/// this key's UID as the parent.
		/// </summary>
		internal StRegKey(Framework.Win.RegKey key, long parent_uid, long wow64parent_uid, string wow64_name)
			: this(key, parent_uid, wow64parent_uid, key.Path.Hash, wow64_name, "", RegLinkType.None, false, false)
		{
		}

		internal StRegKey(RegPath path, long parent_uid, long wow64parent_uid, string wow64_name, WinError error)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			if (string.IsNullOrEmpty(wow64_name))
			{
				wow64_name = path.Name;
			}
			UID = path.Hash;
			// A key that could not be read links to itself, with Exists false, an empty symlink
			// and the minimum timestamp; Error holds the reason.
			LinkUID = UID;
			ParentUID = parent_uid;
			Wow64ParentUID = wow64parent_uid;
			Path = path;
			Wow64Name = wow64_name;
			LastModifiedTime = DateTime.MinValue;
			Symlink = "";
			LinkType = RegLinkType.None;
			AllSubkeysCollected = false;
			AllValuesCollected = false;
			Exists = false;
			Error = error;
			TraversedPath = Path;
			
			m_db = null;	// primarily for making future code changes easier
		}

		private StRegKey(Db db, DataRow row, RegPath traversed_parent)
		{
			m_db = db;
			// Columns are read by position, so the order of the static columns array must match
			// these indexes; LookupParentKeys uses the same array with DISTINCT on the first field
			// only.
			UID = SdConvert.ChangeType<long>(row[0], 0);
			LinkUID = SdConvert.ChangeType<long>(row[1], 0);
			ParentUID = SdConvert.ChangeType<long>(row[2], 0);
			Wow64ParentUID = SdConvert.ChangeType<long>(row[3], 0);

			RegHive hive = (RegHive)(uint)SdConvert.ChangeType<int>(row[4], unchecked((int)RegHive.LocalMachine));
			Path = new RegPath(hive, row[5].ToString());
			Wow64Name = row[6].ToString();
			LastModifiedTime = SdConvert.ChangeType<DateTime>(row[7], DateTime.MinValue);
			Symlink = row[8].ToString();
			LinkType = (RegLinkType)SdConvert.ChangeType<int>(row[9], 0);
			AllSubkeysCollected = SdConvert.ChangeType<bool>(row[10], false);
			AllValuesCollected = SdConvert.ChangeType<bool>(row[11], false);
			Exists = SdConvert.ChangeType<bool>(row[12], false);
			Error = (WinError)SdConvert.ChangeType<int>(row[13], 0);
			// TraversedPath follows the route the lookup took: under a parent reached through a
			// link it is the parent's traversed path plus this key's name, not the stored path.
			if (traversed_parent == null)
				TraversedPath = Path;
			else
				TraversedPath = new RegPath(traversed_parent, Path.Name);
		}

		#region Properties

		/// <summary>
		/// Gets the UID of this record.
		/// </summary>
		public long UID { get; private set; }

		/// <summary>
		/// Gets the UID which uniquely identifies the target of the link, if this key is a symlink or a reflection link.
		/// </summary>
		/// <remarks>
		/// This field is only present if the key actually exists, in which case the value is either the real UID of this key (<c>LinkUID == UID</c>), or the UID of the target of the link (<c>LinkUID != UID</c>).
		/// </remarks>
		public long LinkUID { get; private set; }

		/// <summary>
		/// Gets the UID of this key's parent.
		/// </summary>
		public long ParentUID { get; private set; }

		/// <summary>
		/// Gets the UID of the 'WOW6432Node' entry in this key's parent.
		/// </summary>
		public long Wow64ParentUID { get; private set; }

		/// <summary>
		/// Gets the path of this registry key.
		/// The hive is included in the path.
		/// </summary>
		public RegPath Path { get; private set; }

		/// <summary>
		/// Gets the registry hive of this key.
		/// </summary>
		public RegHive Hive
		{
			get
			{
				return Path.Hive;
			}
		}

		/// <summary>
		/// Gets the short hive name.
		/// </summary>
		public string HiveName
		{
			get
			{
				return StRegEnum.GetShortName(Hive);
			}
		}

		/// <summary>
		/// Gets the key name.
		/// This excludes the hive name and the parent key.
		/// </summary>
		public string Name
		{
			get
			{
				return Path.Name;
			}
		}

		/// <summary>
		/// Gets the key name as it exists in the Wow6432Node view.
		/// </summary>
		/// <remarks>
		/// This will normally be the same as <c>Name</c> unless this key is a reflection link and the two views have different names.
		/// If this is a native key with a reflection link, the name in the alternate view may differ.
		/// </remarks>
		public string Wow64Name { get; private set; }

		/// <summary>
		/// Gets the date/time the key was last modified.
		/// </summary>
		public DateTime LastModifiedTime { get; private set; }

		/// <summary>
		/// Gets the target of the symlink, if this key is a symlink, and a symlink was created here.
		/// </summary>
		public string Symlink { get; private set; }

		/// <summary>
		/// Gets the type of the link, if this is a symlink or a reflection link.
		/// </summary>
		public RegLinkType LinkType { get; private set; }

		/// <summary>
		/// Gets whether all the subkeys were collected.
		/// </summary>
		public bool AllSubkeysCollected { get; private set; }

		/// <summary>
		/// Gets whether all the values were collected.
		/// </summary>
		public bool AllValuesCollected { get; private set; }

		/// <summary>
		/// Gets whether this key exists.
		/// </summary>
		public bool Exists { get; private set; }

		/// <summary>
		/// Gets the error code that occurred when trying to collect this key's information, when <c>Exists == false</c>.
		/// </summary>
		public WinError Error { get; private set; }

		/// <summary>
		/// Gets the path used to traverse to this object, which may differ from <c>Path</c> when a traversal passes by a reflection or symlink link.
		/// </summary>
		/// <remarks>
		/// A nonexistent object may have <c>Path</c> differing from <c>TraversedPath</c>.
		/// </remarks>
		public RegPath TraversedPath { get; private set; }

		/// <summary>
		/// Gets whether permissions exist on this key.
		/// </summary>
		public bool HasPermissions { 
			get {
				// Queried at most once per instance, and only for instances read from a database;
				// list lookups set the flag in advance. A failed query leaves it unset, so a later
				// read tries again and returns false meanwhile.
				if (m_db != null && !_has_permissions.HasValue)
				{
					try
					{
						Sql<PermissionsOwner> cmd = new Sql<PermissionsOwner>(m_db);
						cmd.Where.And(PermissionsOwner.ItemType_LTHD, (int)FileType.RegKey).And(PermissionsOwner.ItemUID_LTH, UID);
						_has_permissions = (cmd.RowCount() > 0);
					}
					catch
					{
					}
				}
				return _has_permissions ?? false; 
			}
			protected set { _has_permissions = value; }
		}
		private bool? _has_permissions = null;

		#endregion

		/// <summary>
		/// Checks if this registry key is a valid link (symlink or reflection).
		/// </summary>
		/// <returns>
		/// True if the link is valid, otherwise false.
		/// </returns>
		public bool IsValidLink() {
			// A link counts only when it has a type, a nonzero target and a target other than
			// itself; LinkUID equal to UID marks an ordinary key.
			return LinkType != RegLinkType.None &&
					LinkUID != 0 &&
					LinkUID != UID;
		}

		#region Conditional subkeys fetcher

		/// <summary>
		/// Looks up all the subkeys from this registry key.
		/// </summary>
		/// <returns></returns>
		public ICollection<StRegKey> GetSubkeys(SystemView view = SystemView.Native)
		{
			// Combined or unknown views are rejected before the database check, so even a detached
			// instance throws on them.
			if (!StRegEnum.IsSingle(view))
			{
				throw new ArgumentOutOfRangeException("view", view, "Invalid view.");
			}

			// Instances built by the collector have no database and return empty results, not
			// errors.
			if (m_db == null)
			{
				return new StRegKey[0];
			}

			// Conditional filter
			SqlWhere clause = new SqlWhere();
			if (view == SystemView.Native)
			{
				// Children are matched against LinkUID rather than UID, so a link key lists the
				// subkeys of its target.
				clause.And(RegistryKeyTbl.ParentKey_LTH, LinkUID);
			}
			else
			{
				clause.And(RegistryKeyTbl.Wow64ParentKey_LTH, LinkUID);
			}
			ICollection<StRegKey> subkeys = LookupItems(m_db, clause, TraversedPath);
			return subkeys;
		}

		/// <summary>
		/// Looks up the subkey, relative to this key, that has the specified relative path.
		/// The relative path excludes the path of this key; it is a desendant relative to this key.
		/// </summary>
		/// <param name="relative_path">
		/// The pathname of a subkey, e.g. ROOT\CurrentControlSet\Services
		/// </param>
		/// <param name="view"></param>
		/// <returns></returns>
		/// <remarks>
		/// This will not check permissions or calling into registry hives or kernel.  This is strictly a database-based lookup.
		/// </remarks>
		public StRegKey GetSubkey(string relative_path, SystemView view = SystemView.Native)
		{
			// An empty or null relative path returns this key.
			if (string.IsNullOrEmpty(relative_path))
			{
				return this;
			}
			RegPath subkey_path = new RegPath(Path, relative_path);

			// Each component is resolved one level at a time so links met along the way are
			// followed; the first missing level ends the walk with null. For "A\B", B is searched
			// under A's link target.
			string[] components = relative_path.Split('\\');
			StRegKey reg_subkey = this;
			foreach (string component in components)
			{
				if (reg_subkey == null)
					break;
				reg_subkey = reg_subkey.GetImmediateSubkey(component, view);
			}
			return reg_subkey;
		}

		/// <summary>
		/// Looks up the immediate subkey of this registry key.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="view"></param>
		/// <returns></returns>
		public StRegKey GetImmediateSubkey(string name, SystemView view = SystemView.Native) {
			// The database check runs before argument validation, so a detached instance returns
			// null even for a bad name.
			if (m_db == null)
			{
				return null;
			}
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			// Names are compared in lower case, so lookups ignore case; the stored Name and
			// Wow64Name must be lower case to match.
			if (name == "" || name.Contains("\\"))
			{
				throw new ArgumentException("Invalid name.", "name");
			}
			if (!StRegEnum.IsSingle(view))
			{
				throw new ArgumentOutOfRangeException("view", view, "Invalid view.");
			}
			SqlWhere clause = new SqlWhere();
			if (view == SystemView.Native)
			{
				clause.And(RegistryKeyTbl.ParentKey_LTH, LinkUID);
				clause.And(RegistryKeyTbl.Name_LTH, name.ToLowerInvariant());
			}
			else
			{
				clause.And(RegistryKeyTbl.Wow64ParentKey_LTH, LinkUID);
				clause.And(RegistryKeyTbl.Wow64Name_LTH, name.ToLowerInvariant());
			}
			return LookupSingleItem(m_db, clause, TraversedPath);
		}

		#endregion

		#region Child value enumerator

		/// <summary>
		/// Gets all registry values under this key.
		/// </summary>
		/// <returns></returns>
		public ICollection<StRegValue> GetValues()
		{
			if (m_db == null)
			{
				return new StRegValue[0];
			}
			// Values are matched by this key's own UID, not LinkUID, so a link key returns only
			// the values stored on it.
			return StRegValue.LookupAllByKey(m_db, UID);
		}

		/// <summary>
		/// Looks up the value with the specified name, relative to this registry key.
		/// </summary>
		/// <param name="value_name"></param>
		/// <returns></returns>
		public StRegValue GetValue(string value_name)
		{
			if (m_db == null)
			{
				return null;
			}
			return StRegValue.LookupByName(m_db, UID, value_name);
		}

		#endregion

		/// <summary>
		/// Stores this instance into a database.
		/// </summary>
		/// <param name="db"></param>
		internal void Store(Db db)
		{
			if (db == null)
			{
				throw new ArgumentNullException("db");
			}

			Sql<RegistryKeyTbl> cmd = new Sql<RegistryKeyTbl>(db);
			cmd.AddField(RegistryKeyTbl.UID_LTH, UID);
			cmd.AddField(RegistryKeyTbl.ParentKey_LTH, ParentUID);
			cmd.AddField(RegistryKeyTbl.Wow64ParentKey_LTH, Wow64ParentUID);
			cmd.AddField(RegistryKeyTbl.Hive_LTH, (int)Hive);
			cmd.AddField(RegistryKeyTbl.HiveName_LTH, StRegEnum.GetShortName(Hive));
			cmd.AddField(RegistryKeyTbl.Path_LTH, Path.KeyPath);
			// Names are stored in lower case, as the lookups by name compare them.
			cmd.AddField(RegistryKeyTbl.Name_LTH, Name.ToLowerInvariant());
			cmd.AddField(RegistryKeyTbl.Wow64Name_LTH, Wow64Name.ToLowerInvariant());
			cmd.AddField(RegistryKeyTbl.TimeModified_LTH, LastModifiedTime);
			cmd.AddField(RegistryKeyTbl.SymLink_LTH, Symlink);
			cmd.AddField(RegistryKeyTbl.LinkTarget_LTH, LinkUID);
			cmd.AddField(RegistryKeyTbl.LinkType_LTH, (int)LinkType);
			cmd.AddField(RegistryKeyTbl.AllSubkeysCollected_LTHD, AllSubkeysCollected);
			cmd.AddField(RegistryKeyTbl.AllValuesCollected_LTHD, AllValuesCollected);
			cmd.AddField(RegistryKeyTbl.Exists_LTHD, Exists);
			cmd.AddField(RegistryKeyTbl.Error_LTHD, (int)Error);
			// A failed insert throws, including when a row with this UID is already stored.
			cmd.Insert(DbException.Throw.Yes);
		}

		#region Common lookup

		/// <summary>
		/// Looks up all the root keys.
		/// </summary>
		/// <param name="db"></param>
		/// <returns></returns>
		public static ICollection<StRegKey> LookupRootKeys(Db db)
		{
			// Root keys are stored with parent UID 0; only rows marked as existing are returned.
			return LookupSubkeys(db, 0, true);
		}

		/// <summary>
		/// Looks up all the subkeys of a key uniquely identified by the specified ID.
		/// </summary>
		/// <param name="db"></param>
		/// <param name="uid"></param>
		/// <param name="must_exist">
		/// If true, only select records whose <c>Exists</c> is true.
		/// </param>
		/// <returns></returns>
		public static ICollection<StRegKey> LookupSubkeys(Db db, long uid, bool must_exist = false)
		{
			SqlWhere clause = new SqlWhere();
			clause.And(RegistryKeyTbl.ParentKey_LTH, uid);
			if (must_exist)
			{
				clause.And(RegistryKeyTbl.Exists_LTHD, true);
			}
			return LookupItems(db, clause, null);
		}

		/// <summary>
		/// Looks up all the registry keys that have permission attached.
		/// </summary>
		/// <param name="db"></param>
		/// <returns></returns>
		public static ICollection<StRegKey> LookupAllWithPermissions(Db db)
		{
			return LookupItemsWithPermissions(db, null);
		}

		/// <summary>
		/// Looks up all the registry keys collected using the specified filter.
		/// The SqlWhere's <c>Column</c> should be one of <c>RegistryKeyTbl</c>.
		/// </summary>
		/// <param name="db"></param>
		/// <param name="filter"></param>
		/// <returns></returns>
		/// <remarks>
		/// Don't use this unless you need to look up custom fields that the API doesn't directly support.  The collected fields are still the same as in this class though.
		/// </remarks>
		public static ICollection<StRegKey> LookupWithConditions(Db db, SqlWhere filter)
		{
			return LookupItems(db, filter, null);
		}

		/// <summary>
		/// Looks up the parent keys of values, enumerated through the standard way.
		/// </summary>
		/// <param name="db"></param>
		/// <param name="filter"></param>
		/// <returns></returns>
		internal static ICollection<StRegKey> LookupParentKeys(Db db, SqlWhere filter)
		{
			if (db == null)
			{
				throw new ArgumentException("db");
			}

			// Conditional enum
			List<StRegKey> keys = new List<StRegKey>();
			Sql<RegistryKeyTbl> cmd = new Sql<RegistryKeyTbl>(db);
			cmd.Join(SqlInst.JoinType.Left, RegistryValueTbl.ParentKey_LTH, RegistryKeyTbl.UID_LTH);
			bool first = true;
			foreach (Field field in columns)
			{
				if (first)
				{
					cmd.AddFieldKeyword(field, SqlInst.Keyword.Distinct);
					first = false;
				}
				else
				{
					cmd.AddField(field);
				}
			}
			cmd.Where = filter;

			// Query
			DataTable dt = cmd.ExecuteRows();

			// Enumerate
			foreach (DataRow row in dt.Rows)
			{
				keys.Add(new StRegKey(db, row, null));
			}
			return keys;
		}

		#endregion

		#region Query

		/// <summary>
		/// Looks up a registry key uniquely identified by the specified item id.
		/// </summary>
		/// <param name="db"></param>
		/// <param name="uid"></param>
		/// <returns></returns>
		public static StRegKey Lookup(Db db, long uid)
		{
			// UID 0 is reserved for "no parent", so it never identifies a key.
			if (uid == 0)
			{
				throw new ArgumentOutOfRangeException("uid", uid, "Invalid registry key UID.");
			}
			return LookupSingleItem(db, new SqlWhere().And(RegistryKeyTbl.UID_LTH, uid), null);
		}

		/// <summary>
		/// Looks up a registry key uniquely identified by either its native or Wow6432Node view's path.
		/// </summary>
		/// <param name="db"></param>
		/// <param name="full_path"></param>
		/// <param name="view"></param>
		/// <returns>
		/// May return null if the key doesn't exist.
		/// </returns>
		public static StRegKey LookupByPath(Db db, string full_path, SystemView view = SystemView.Native)
		{
			return LookupByPath(db, new RegPath(full_path), view);
		}

		/// <summary>
		/// Looks up a registry key uniquely identified by either its native or Wow6432Node view's path.
		/// </summary>
		/// <param name="db"></param>
		/// <param name="path"></param>
		/// <param name="view"></param>
		/// <returns>
		/// May return null if the key doesn't exist.
		/// </returns>
		public static StRegKey LookupByPath(Db db, RegPath path, SystemView view = SystemView.Native)
		{
			// Try to look up this key directly (as it might exist)
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}

			SqlWhere cmd = new SqlWhere();
			// A hive root is looked up only by hive and path in any view, because it has no parent
			// to search from.
			if (view == SystemView.Native || path.IsHiveRoot)
			{
				cmd.And(RegistryKeyTbl.Hive_LTH, (int)path.Hive);
				cmd.And(RegistryKeyTbl.Path_LTH, path.KeyPath);
				StRegKey result = LookupSingleItem(db, cmd, null);
				// A direct hit in the native view is returned at once. On a miss the key is
				// reached through its parent, which follows links on the way.
				if (result != null || path.IsHiveRoot)
				{
					return result;
				}
			}

			// Look up the parent key
			StRegKey pkey = LookupByPath(db, path.Parent, view);
			if (pkey == null)
			{
				return null;
			}

			// Discover this registry key from this parent
			if (pkey.LinkUID == 0)
			{
				return null;
			}
			cmd = new SqlWhere();
			cmd.And(view == SystemView.Native ? RegistryKeyTbl.ParentKey_LTH : RegistryKeyTbl.Wow64ParentKey_LTH, pkey.LinkUID);
			// In the 32-bit view, the parent column and the name column both switch to their
			// Wow6432Node counterparts.
			cmd.And(view == SystemView.Native ? RegistryKeyTbl.Name_LTH : RegistryKeyTbl.Wow64Name_LTH, path.KeyName.ToLowerInvariant());
			return LookupSingleItem(db, cmd, pkey.TraversedPath);
		}

		/// <summary>
		/// Determines whether the specified key exists.
		/// </summary>
		/// <param name="stRegKey"></param>
		/// <returns></returns>
		static public bool IsPresent(StRegKey stRegKey)
		{
			if (stRegKey == null || !stRegKey.Exists)
				return false;
			else
				return true;
		}

		#endregion

		#region Internal worker methods

		static Field[] columns = new Field[]
			{
				RegistryKeyTbl.UID_LTH,
				RegistryKeyTbl.LinkTarget_LTH,
				RegistryKeyTbl.ParentKey_LTH,
				RegistryKeyTbl.Wow64ParentKey_LTH,
				RegistryKeyTbl.Hive_LTH,
				RegistryKeyTbl.Path_LTH,
				RegistryKeyTbl.Wow64Name_LTH,
				RegistryKeyTbl.TimeModified_LTH,
				RegistryKeyTbl.SymLink_LTH,
				RegistryKeyTbl.LinkType_LTH,
				RegistryKeyTbl.AllSubkeysCollected_LTHD,
				RegistryKeyTbl.AllValuesCollected_LTHD,
				RegistryKeyTbl.Exists_LTHD,
				RegistryKeyTbl.Error_LTHD,
			};

		private static StRegKey LookupSingleItem(Db db, SqlWhere clause, RegPath traversed_parent_path)
		{
			if (db == null)
			{
				throw new ArgumentNullException("db");
			}

			// Query
			Sql<RegistryKeyTbl> cmd = new Sql<RegistryKeyTbl>(db);
			cmd.AddFields(columns);
			cmd.Where = clause;
			DataTable dt = cmd.ExecuteRows();

			// Take the first one and ignore the rest.
			if (dt.Rows.Count > 0)
			{
				return new StRegKey(db, dt.Rows[0], traversed_parent_path);
			}
			return null;
		}

		private static ICollection<StRegKey> LookupItems(Db db, SqlWhere clause, RegPath traversed_parent_path)
		{
			if (db == null)
			{
				throw new ArgumentNullException("db");
			}

			// Query
			List<StRegKey> keys = new List<StRegKey>();
			Sql<RegistryKeyTbl> cmd = new Sql<RegistryKeyTbl>(db);
			cmd.AddFields(columns);
			cmd.Where = clause;
			DataTable dt = cmd.ExecuteRows();

			// Enumerate
			foreach (DataRow row in dt.Rows)
			{
				keys.Add(new StRegKey(db, row, traversed_parent_path));
			}

			// Assign permission flags
			cmd = new Sql<RegistryKeyTbl>(db);
			cmd.Join(SqlInst.JoinType.Left, PermissionsOwner.ItemUID_LTH, RegistryKeyTbl.UID_LTH);
			cmd.AddField(RegistryKeyTbl.UID_LTH);
			cmd.Where.And(PermissionsOwner.ItemType_LTHD, (int)FileType.RegKey).And(clause);
			dt = cmd.ExecuteRows();
			{
				Dictionary<long, bool> permission_present = new Dictionary<long, bool>();
				foreach (DataRow row in dt.Rows)
				{
					// A dictionary removes duplicates when one key has several permission rows.
					permission_present[SdConvert.ChangeType<long>(row[0])] = true;
				}
				foreach (StRegKey key in keys)
				{
					key.HasPermissions = permission_present.ContainsKey(key.UID);
				}
			}
			return keys;
		}

		private static ICollection<StRegKey> LookupItemsWithPermissions(Db db, RegPath traversed_parent_path)
		{
			if (db == null)
			{
				throw new ArgumentNullException("db");
			}

			// Query
			List<StRegKey> keys = new List<StRegKey>();
			Sql<RegistryKeyTbl> cmd = new Sql<RegistryKeyTbl>(db);
			// Every row comes from a join filtered on the permissions item type, so each returned
			// key is marked as having permissions.
			cmd.Join(SqlInst.JoinType.Left, PermissionsOwner.ItemUID_LTH, RegistryKeyTbl.UID_LTH);
			cmd.AddFields(columns);
			// A key with several permission rows may be returned more than once.
			cmd.Where.And(PermissionsOwner.ItemType_LTHD, (int)FileType.RegKey);
			DataTable dt = cmd.ExecuteRows();

			// Enumerate
			foreach (DataRow row in dt.Rows)
			{
				StRegKey key = new StRegKey(db, row, traversed_parent_path);
				key.HasPermissions = true;
				keys.Add(key);
			}
			return keys;
		}

		/// <summary>
		/// Looks up the registry keys whose security groups include any of the specified SIDs.
		/// </summary>
		/// <param name="db"></param>
		/// <param name="Groups"></param>
		/// <returns></returns>
		public static ICollection<StRegKey> LookupItemsInGroup(Db db, List<string> Groups)
		{
			List<StRegKey> keys = new List<StRegKey>();
			// Any failure, including a null db or a null Groups, is logged and the keys gathered
			// so far are returned instead of throwing.
			try
			{
				if (db == null)
				{
					throw new ArgumentNullException("db");
				}

				// Query

				Sql<SdGroupsTbl> cmd = new Sql<SdGroupsTbl>(db);
				cmd.AddField(SdGroupsTbl.ItemUID_LTH);
				cmd.Where.And(SdGroupsTbl.TypeI_LTHD, (int)SdGroupsTbl.ItemType.RegistryKey);
				StringBuilder strValues = new StringBuilder();
				foreach (string SidItem in Groups)
				{
					// Quotes are doubled so each SID stays one SQL string literal; the trailing
					// empty literal added below keeps the list valid when Groups is empty.
					strValues.AppendFormat("'{0}',", (SidItem ?? "").Replace("'", "''"));
				}
				strValues.Append("''");
				cmd.Where.And(SdGroupsTbl.Group_LTH, SqlWhere.Operator.InList, strValues.ToString());
				DataTable dt = cmd.ExecuteRows();
				long UID1 ;
				StRegKey sfind;
                foreach (DataRow row in dt.Rows)
                {
					UID1 = long.Parse(row[0].ToString());
					// Each match costs one extra query, and a UID with no key row adds a null
					// entry to the result.
					sfind = StRegKey.Lookup(db, UID1);
					keys.Add(sfind);
				}

			}
			catch (Exception ex)
			{
				 DebugLog.Current.Write(DebugLog.EntryType.Error, ex.Message);
			}
		return keys;
		}
		#endregion
	}
}
