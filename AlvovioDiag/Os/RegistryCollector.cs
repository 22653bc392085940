using System;
using System.Collections.Generic;
using System.ComponentModel;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using WinRegKey = Alvovio.Diag.Framework.Win.RegKey;
using WinRegValue = Alvovio.Diag.Framework.Win.RegValue;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Reads registry keys and values and stores them in RegistryKeyTbl and RegistryValueTbl
	/// (see StRegKey and StRegValue), returning the UIDs of the stored rows.
	/// </summary>
	/// <remarks>
	/// Keys are stored under their native path, so a key reached through the 32-bit view of a
	/// 64-bit OS (HKLM\SOFTWARE\X, really HKLM\SOFTWARE\Wow6432Node\X) and the same key reached
	/// natively share one row. Every ancestor of a collected key is stored as well, down from the
	/// hive, so lookups can walk from the hive to the key. A key or value that cannot be read is
	/// stored too, marked as not existing, with the error.
	/// </remarks>
	public class RegistryCollector
	{
		private const string Wow6432Node = "Wow6432Node";

		private static bool _is_64bit_os = Environment.Is64BitOperatingSystem;

		public RegistryCollector(Db db)
		{
			if (db == null)
			{
				throw new ArgumentNullException("db");
			}
			Db = db;
			DisplayProgress = false;
		}

		/// <summary>
		/// The database the rows are stored in.
		/// </summary>
		public Db Db { get; private set; }

		/// <summary>
		/// When set, every key read advances the sub-item progress.
		/// </summary>
		public bool DisplayProgress { get; set; }

		#region Collect Apis

		/// <summary>
		/// Collects the key (not its values or subkeys).
		/// </summary>
		/// <returns>The UID of the key row.</returns>
		public long CollectKey(string key_path, SystemView view)
		{
			WinRegKey key;
			long uid = CollectKey(key_path, view, false, false, out key);
			if (key != null)
			{
				key.Dispose();
			}
			return uid;
		}

		/// <summary>
		/// Collects the key and all its values.
		/// </summary>
		/// <returns>The UID of the key row.</returns>
		public long CollectKeyValues(string key_path, SystemView view)
		{
			List<long> value_uids;
			return CollectKeyValues(key_path, view, out value_uids);
		}

		/// <summary>
		/// Collects the key and all its values; value_uids receives the UIDs of the value rows.
		/// </summary>
		/// <returns>The UID of the key row.</returns>
		public long CollectKeyValues(string key_path, SystemView view, out List<long> value_uids)
		{
			value_uids = new List<long>();
			WinRegKey key;
			long uid = CollectKey(key_path, view, false, true, out key);
			if (key != null)
			{
				using (key)
				{
					CollectValues(key, uid, value_uids);
				}
			}
			return uid;
		}

		/// <summary>
		/// Collects the key and its whole subtree, with the values of every key when
		/// collect_values is set.
		/// </summary>
		/// <returns>The UID of the key row.</returns>
		public long CollectFullKeyContents(string key_path, SystemView view, bool collect_values)
		{
			List<long> key_uids, value_uids;
			return CollectFullKeyContents(key_path, view, collect_values, out key_uids, out value_uids);
		}

		/// <summary>
		/// As CollectFullKeyContents(key_path, view, collect_values); key_uids and value_uids
		/// receive the UIDs of every key and value row of the subtree.
		/// </summary>
		public long CollectFullKeyContents(string key_path, SystemView view, bool collect_values, out List<long> key_uids, out List<long> value_uids)
		{
			key_uids = new List<long>();
			value_uids = new List<long>();
			return CollectTree(key_path, view, collect_values, key_uids, value_uids);
		}

		/// <summary>
		/// Collects one value of a key (and the key itself).
		/// </summary>
		/// <returns>The UID of the value row; the row is marked as not existing when the key or
		/// the value is missing.</returns>
		public long CollectValue(string key_path, string value_name, SystemView view)
		{
			if (value_name == null)
			{
				value_name = "";
			}
			WinRegKey key;
			long key_uid = CollectKey(key_path, view, false, false, out key);

			StRegValue value = null;
			if (key != null)
			{
				using (key)
				{
					foreach (WinRegValue v in key.Values)
					{
						if (string.Equals(v.Name ?? "", value_name, StringComparison.OrdinalIgnoreCase))
						{
							value = new StRegValue(key_uid, v.Name ?? "", v.Kind, v.Data);
							break;
						}
					}
				}
			}
			if (value == null)
			{
				value = new StRegValue(key_uid, value_name, WinError.ERROR_FILE_NOT_FOUND);
			}
			return StoreValue(value);
		}

		/// <summary>
		/// Collects the key and its security descriptor.
		/// </summary>
		/// <returns>The UID of the key row.</returns>
		public long CollectKeyPermissions(string key_path, SystemView view)
		{
			long uid = CollectKey(key_path, view);
			StRegKey key = StRegKey.Lookup(Db, uid);
			if (StRegKey.IsPresent(key))
			{
				RegKeySecurityDescriptor.Collect(Db, uid, key_path, view);
			}
			return uid;
		}

		#endregion

		#region Core

		private long CollectTree(string key_path, SystemView view, bool collect_values, List<long> key_uids, List<long> value_uids)
		{
			WinRegKey key;
			long uid = CollectKey(key_path, view, true, collect_values, out key);
			key_uids.Add(uid);
			if (key != null)
			{
				using (key)
				{
					if (collect_values)
					{
						CollectValues(key, uid, value_uids);
					}
					foreach (string name in new List<string>(key.SubkeyNames))
					{
						CollectTree(key_path.TrimEnd('\\') + "\\" + name, view, collect_values, key_uids, value_uids);
					}
				}
			}
			return uid;
		}

		private void CollectValues(WinRegKey key, long key_uid, List<long> value_uids)
		{
			foreach (WinRegValue v in key.Values)
			{
				value_uids.Add(StoreValue(new StRegValue(key_uid, v.Name, v.Kind, v.Data)));
			}
		}

		private long StoreValue(StRegValue value)
		{
			if (StRegValue.Lookup(Db, value.UID) == null)
			{
				value.Store(Db);
			}
			return value.UID;
		}

		/// <summary>
		/// Opens the key key_path in view and stores its row (and the rows of its ancestors) if it
		/// is not stored yet. key receives the opened key, or null when it cannot be opened.
		/// </summary>
		/// <returns>The UID of the key row.</returns>
		private long CollectKey(string key_path, SystemView view, bool all_subkeys, bool all_values, out WinRegKey key)
		{
			RegPath requested = new RegPath(key_path);
			RegPath native = GetNativePath(requested, view);

			if (DisplayProgress)
			{
				App.Current.ProgressSubItem.Increment(key_path);
			}

			WinError error;
			key = Open(key_path, view, out error);

			long uid = native.Hash;
			if (StRegKey.Lookup(Db, uid) == null)
			{
				StoreKey(native, key, error, all_subkeys && key != null, all_values && key != null);
			}
			else if (key != null && (all_subkeys || all_values))
			{
				MarkCollected(uid, all_subkeys, all_values);
			}
			return uid;
		}

		/// <summary>
		/// Stores the row of the key at the native path, after the rows of its missing ancestors.
		/// key is the opened key, or null with the error that kept it from opening.
		/// </summary>
		private void StoreKey(RegPath native, WinRegKey key, WinError error, bool all_subkeys, bool all_values)
		{
			long parent_uid = 0;
			if (!native.IsHiveRoot)
			{
				parent_uid = native.Parent.Hash;
				if (StRegKey.Lookup(Db, parent_uid) == null)
				{
					WinError parent_error;
					WinRegKey parent = Open(FullPath(native.Parent), SystemView.Native, out parent_error);
					try
					{
						StoreKey(native.Parent, parent, parent_error, false, false);
					}
					finally
					{
						if (parent != null)
						{
							parent.Dispose();
						}
					}
				}
			}

			long wow64_parent_uid;
			string wow64_name;
			GetWow64Parent(native, parent_uid, out wow64_parent_uid, out wow64_name);

			StRegKey row;
			if (key != null)
			{
				row = new StRegKey(native, key.LastModifiedTime, parent_uid, wow64_parent_uid, native.Hash,
				                   wow64_name, "", RegLinkType.None, all_subkeys, all_values);
			}
			else
			{
				row = new StRegKey(native, parent_uid, wow64_parent_uid, wow64_name, error);
			}
			row.Store(Db);
		}

		private void MarkCollected(long uid, bool all_subkeys, bool all_values)
		{
			Sql<RegistryKeyTbl> cmd = new Sql<RegistryKeyTbl>(Db);
			if (all_subkeys)
			{
				cmd.AddField(RegistryKeyTbl.AllSubkeysCollected_LTHD, true);
			}
			if (all_values)
			{
				cmd.AddField(RegistryKeyTbl.AllValuesCollected_LTHD, true);
			}
			cmd.Where.And(RegistryKeyTbl.UID_LTH, SqlWhere.Operator.Equal, uid);
			cmd.Update(DbException.Throw.No);
		}

		/// <summary>
		/// Opens a key for reading; null, with the error, when it cannot be opened.
		/// </summary>
		private static WinRegKey Open(string key_path, SystemView view, out WinError error)
		{
			error = WinError.ERROR_SUCCESS;
			WinRegKey key = null;
			try
			{
				key = WinRegKey.Open(key_path, view);
			}
			catch (Win32Exception e)
			{
				error = (WinError)e.NativeErrorCode;
			}
			catch (ArgumentException)
			{
				// A path without a valid hive, or a view that names no single registry view.
				error = WinError.ERROR_INVALID_PARAMETER;
			}
			if (key == null && error == WinError.ERROR_SUCCESS)
			{
				error = WinError.ERROR_FILE_NOT_FOUND;
			}
			return key;
		}

		#endregion

		#region Wow64 registry redirection

		private static string FullPath(RegPath path)
		{
			string hive = StRegEnum.GetShortName(path.Hive);
			return path.KeyPath == "" ? hive : hive + "\\" + path.KeyPath;
		}

		/// <summary>
		/// True for a key whose subkeys a 32-bit process on a 64-bit OS finds below its
		/// Wow6432Node subkey (HKLM\SOFTWARE).
		/// </summary>
		private static bool IsRedirected(RegPath path)
		{
			return path.Hive == RegHive.LocalMachine &&
				string.Equals(path.KeyPath, "SOFTWARE", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The path of the key that the path requested in view reaches, as seen natively: on a
		/// 64-bit OS the 32-bit view of HKLM\SOFTWARE\X is HKLM\SOFTWARE\Wow6432Node\X.
		/// </summary>
		private static RegPath GetNativePath(RegPath requested, SystemView view)
		{
			if (!_is_64bit_os || view != SystemView.Wow64 || requested.IsHiveRoot)
			{
				return requested;
			}
			// Find the redirected ancestor directly above the first part below it.
			List<string> parts = new List<string>();
			RegPath path = requested;
			while (!path.IsHiveRoot)
			{
				if (IsRedirected(path))
				{
					if (parts.Count == 0 || string.Equals(parts[parts.Count - 1], Wow6432Node, StringComparison.OrdinalIgnoreCase))
					{
						return requested;
					}
					parts.Reverse();
					return new RegPath(path.Hive, path.KeyPath + "\\" + Wow6432Node + "\\" + string.Join("\\", parts.ToArray()));
				}
				parts.Add(path.Name);
				path = path.Parent;
			}
			return requested;
		}

		/// <summary>
		/// The parent and name of the key at the native path as a 32-bit process sees it: keys
		/// directly below HKLM\SOFTWARE\Wow6432Node appear below HKLM\SOFTWARE, and the other keys
		/// directly below HKLM\SOFTWARE do not appear at all (parent 0). Other keys keep their
		/// parent.
		/// </summary>
		private static void GetWow64Parent(RegPath native, long parent_uid, out long wow64_parent_uid, out string wow64_name)
		{
			wow64_parent_uid = parent_uid;
			wow64_name = native.Name;
			if (!_is_64bit_os || native.IsHiveRoot)
			{
				return;
			}
			RegPath parent = native.Parent;
			if (IsRedirected(parent))
			{
				wow64_parent_uid = 0;
			}
			else if (!parent.IsHiveRoot && IsRedirected(parent.Parent) &&
			         string.Equals(parent.Name, Wow6432Node, StringComparison.OrdinalIgnoreCase))
			{
				wow64_parent_uid = parent.Parent.Hash;
			}
		}

		#endregion
	}
}
