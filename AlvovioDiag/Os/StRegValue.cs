using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Represents a collected registry value (RegistryValueTbl row).
	/// All attributes are immutable (read-only)
	/// </summary>
	public class StRegValue
	{
		private byte[] m_data;

		/// <summary>
		/// A value that was read from the key parent_uid.
		/// </summary>
		internal StRegValue(long parent_uid, string name, RegValueKind kind, byte[] data)
		{
			if (name == null)
			{
				name = "";
			}
			UID = MakeUID(parent_uid, name);
			ParentUID = parent_uid;
			Name = name;
			Type = kind;
			m_data = data ?? new byte[0];
			Value = FormatData(kind, m_data);
			Exists = true;
			Error = WinError.ERROR_SUCCESS;
		}

		/// <summary>
		/// A value that could not be read; Error holds the reason (ERROR_FILE_NOT_FOUND when the
		/// value or its key does not exist).
		/// </summary>
		internal StRegValue(long parent_uid, string name, WinError error)
		{
			if (name == null)
			{
				name = "";
			}
			UID = MakeUID(parent_uid, name);
			ParentUID = parent_uid;
			Name = name;
			Type = RegValueKind.Unknown;
			m_data = new byte[0];
			Value = "";
			Exists = false;
			Error = error;
		}

		private StRegValue(DataRow row)
		{
			// Columns are read by position, in the order of the static columns array.
			UID = SdConvert.ChangeType<long>(row[0], 0);
			ParentUID = SdConvert.ChangeType<long>(row[1], 0);
			Name = row[2].ToString();
			Type = (RegValueKind)SdConvert.ChangeType<long>(row[3], 0);
			Value = row[4].ToString();
			m_data = row[5] as byte[] ?? new byte[0];
			Exists = SdConvert.ChangeType<bool>(row[6], false);
			Error = (WinError)SdConvert.ChangeType<int>(row[7], 0);
		}

		#region Properties

		/// <summary>
		/// Gets the UID of this record; it is derived from the key's UID and the lower-case value
		/// name, so one key never holds two rows for the same name.
		/// </summary>
		public long UID { get; private set; }

		/// <summary>
		/// Gets the UID of the key (RegistryKeyTbl) that holds this value.
		/// </summary>
		public long ParentUID { get; private set; }

		/// <summary>
		/// Gets the value name; "" for the key's default value.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Gets the registry type of the value.
		/// </summary>
		public RegValueKind Type { get; private set; }

		/// <summary>
		/// Gets the Win32 name of the type, e.g. REG_SZ.
		/// </summary>
		public string TypeName
		{
			get { return Type.GetApiName(); }
		}

		/// <summary>
		/// Gets the data as text: strings as they are (environment variables not expanded),
		/// numbers in decimal, multi-strings one per line and other data as hex bytes.
		/// </summary>
		public string Value { get; private set; }

		/// <summary>
		/// Gets the raw data as stored in the registry, or null when the value does not exist.
		/// </summary>
		public byte[] Data
		{
			get { return Exists ? m_data : null; }
		}

		/// <summary>
		/// Gets whether the value exists.
		/// </summary>
		public bool Exists { get; private set; }

		/// <summary>
		/// Gets the error that kept the value from being read, when <c>Exists == false</c>.
		/// </summary>
		public WinError Error { get; private set; }

		/// <summary>
		/// Gets the data as text with environment variables expanded for REG_EXPAND_SZ values.
		/// </summary>
		public string ExpandedValue
		{
			get
			{
				if (Type == RegValueKind.ExpandString)
				{
					return Environment.ExpandEnvironmentVariables(Value);
				}
				return Value;
			}
		}

		/// <summary>
		/// Gets the strings of a REG_MULTI_SZ value (a one-item array for other string types), or
		/// null for values that are not strings or do not exist.
		/// </summary>
		public string[] MultiString
		{
			get
			{
				if (!Exists)
				{
					return null;
				}
				if (Type == RegValueKind.MultiString)
				{
					return SplitMultiString(m_data);
				}
				if (Type.GetDataType() == typeof(string))
				{
					return new string[] { Value };
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the data as an unsigned 64-bit number: numbers as stored, strings parsed (decimal
		/// or 0x hex), 4 or 8 byte binary data read little-endian; otherwise 0.
		/// </summary>
		public ulong QwordValue
		{
			get
			{
				switch (Type)
				{
					case RegValueKind.Dword:
					case RegValueKind.Qword:
					case RegValueKind.Binary:
						if (m_data.Length >= 8 && Type != RegValueKind.Dword)
						{
							return BitConverter.ToUInt64(m_data, 0);
						}
						if (m_data.Length >= 4)
						{
							return BitConverter.ToUInt32(m_data, 0);
						}
						return 0;
					case RegValueKind.DwordBigEndian:
						if (m_data.Length >= 4)
						{
							return ((uint)m_data[0] << 24) | ((uint)m_data[1] << 16) | ((uint)m_data[2] << 8) | m_data[3];
						}
						return 0;
					default:
						return ParseNumber(Value);
				}
			}
		}

		/// <summary>
		/// Gets the data as a DWORD (the low 32 bits of QwordValue).
		/// </summary>
		public uint DwordValue
		{
			get { return unchecked((uint)QwordValue); }
		}

		/// <summary>
		/// Gets the data as a signed 32-bit number; a DWORD of 0xFFFFFFFF gives -1.
		/// </summary>
		public int IntValue
		{
			get
			{
				int result;
				if (Type.GetDataType() == typeof(string) && Int32.TryParse(Value.Trim(), out result))
				{
					return result;
				}
				return unchecked((int)DwordValue);
			}
		}

		/// <summary>
		/// Gets the data as a signed 64-bit number.
		/// </summary>
		public long LongValue
		{
			get
			{
				long result;
				if (Type.GetDataType() == typeof(string) && Int64.TryParse(Value.Trim(), out result))
				{
					return result;
				}
				return unchecked((long)QwordValue);
			}
		}

		/// <summary>
		/// Gets the data as a flag: a non-zero number, or a string "true"/"yes" or non-zero
		/// number.
		/// </summary>
		public bool BoolValue
		{
			get
			{
				if (Type.GetDataType() == typeof(string))
				{
					string s = Value.Trim();
					if (s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("yes", StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}
				return QwordValue != 0;
			}
		}

		/// <summary>
		/// Gets the data as a FILETIME (a QWORD or 8 bytes of binary data) converted to local
		/// time; a string is parsed as a date. DateTime.MinValue when it is neither.
		/// </summary>
		public DateTime FiletimeValue
		{
			get
			{
				if (Type.GetDataType() == typeof(string))
				{
					DateTime date;
					return DateTime.TryParse(Value, out date) ? date : DateTime.MinValue;
				}
				try
				{
					return DateTime.FromFileTime(unchecked((long)QwordValue));
				}
				catch (ArgumentOutOfRangeException)
				{
					return DateTime.MinValue;
				}
			}
		}

		#endregion

		public override string ToString()
		{
			return Value;
		}

		/// <summary>
		/// Stores this instance into a database; a row with the same UID is kept as it is.
		/// </summary>
		internal void Store(Db db)
		{
			if (db == null)
			{
				throw new ArgumentNullException("db");
			}
			Sql<RegistryValueTbl> cmd = new Sql<RegistryValueTbl>(db);
			cmd.AddField(RegistryValueTbl.UID_LTH, UID);
			cmd.AddField(RegistryValueTbl.ParentKey_LTH, ParentUID);
			cmd.AddField(RegistryValueTbl.Name_LTH, Name);
			cmd.AddField(RegistryValueTbl.TypeI, (long)Type);
			cmd.AddField(RegistryValueTbl.TypeName_LTH, TypeName);
			cmd.AddField(RegistryValueTbl.Value_LTH, Value);
			cmd.AddField(RegistryValueTbl.Data_LTH, m_data);
			cmd.AddField(RegistryValueTbl.Exists_LTHD, Exists);
			cmd.AddField(RegistryValueTbl.Error_LTHD, (int)Error);
			cmd.Insert(DbException.Throw.Yes);
		}

		#region Lookup

		static Field[] columns = new Field[]
			{
				RegistryValueTbl.UID_LTH,
				RegistryValueTbl.ParentKey_LTH,
				RegistryValueTbl.Name_LTH,
				RegistryValueTbl.TypeI,
				RegistryValueTbl.Value_LTH,
				RegistryValueTbl.Data_LTH,
				RegistryValueTbl.Exists_LTHD,
				RegistryValueTbl.Error_LTHD,
			};

		/// <summary>
		/// Looks up the value with the specified UID; null when there is none.
		/// </summary>
		public static StRegValue Lookup(Db db, long uid)
		{
			if (db == null)
			{
				throw new ArgumentNullException("db");
			}
			if (uid == 0)
			{
				return null;
			}
			ICollection<StRegValue> values = LookupItems(db, new SqlWhere().And(RegistryValueTbl.UID_LTH, SqlWhere.Operator.Equal, uid));
			foreach (StRegValue value in values)
			{
				return value;
			}
			return null;
		}

		/// <summary>
		/// Determines whether the specified value exists.
		/// </summary>
		static public bool IsPresent(StRegValue stRegValue)
		{
			return stRegValue != null && stRegValue.Exists;
		}

		/// <summary>
		/// Looks up the value value_name of the key key_path as seen in view; null when the key or
		/// the value was not collected.
		/// </summary>
		public static StRegValue LookupByPath(Db db, string key_path, string value_name, SystemView view = SystemView.Native)
		{
			return LookupByPath(db, new RegPath(key_path), value_name, view);
		}

		public static StRegValue LookupByPath(Db db, RegPath key_path, string value_name, SystemView view = SystemView.Native)
		{
			StRegKey key = StRegKey.LookupByPath(db, key_path, view);
			if (key == null)
			{
				return null;
			}
			return LookupByName(db, key.UID, value_name);
		}

		/// <summary>
		/// Looks up all the collected values of the key key_uid.
		/// </summary>
		public static ICollection<StRegValue> LookupAllByKey(Db db, long key_uid)
		{
			return LookupItems(db, new SqlWhere().And(RegistryValueTbl.ParentKey_LTH, SqlWhere.Operator.Equal, key_uid));
		}

		/// <summary>
		/// Looks up the value of the key key_uid with the specified name (compared without case);
		/// null when it was not collected.
		/// </summary>
		public static StRegValue LookupByName(Db db, long key_uid, string value_name)
		{
			return Lookup(db, MakeUID(key_uid, value_name ?? ""));
		}

		/// <summary>
		/// Collects the value from the registry (if not collected yet) and returns it.
		/// </summary>
		public static StRegValue CollectValueOf(Db db, string key_path, string value_name, SystemView view)
		{
			RegistryCollector collector = new RegistryCollector(db);
			return Lookup(db, collector.CollectValue(key_path, value_name, view));
		}

		private static ICollection<StRegValue> LookupItems(Db db, SqlWhere clause)
		{
			if (db == null)
			{
				throw new ArgumentNullException("db");
			}
			Sql<RegistryValueTbl> cmd = new Sql<RegistryValueTbl>(db);
			cmd.AddFields(columns);
			cmd.Where = clause;
			List<StRegValue> values = new List<StRegValue>();
			foreach (DataRow row in cmd.ExecuteRows().Rows)
			{
				values.Add(new StRegValue(row));
			}
			return values;
		}

		#endregion

		#region Data conversion

		internal static long MakeUID(long parent_uid, string name)
		{
			return SdGuid.Id(parent_uid.ToString() + "\\" + name.ToLowerInvariant());
		}

		private static string DecodeString(byte[] data)
		{
			return Encoding.Unicode.GetString(data, 0, data.Length - (data.Length % 2)).TrimEnd('\0');
		}

		private static string[] SplitMultiString(byte[] data)
		{
			List<string> strings = new List<string>(DecodeString(data).Split('\0'));
			// The list ends with an empty string; an empty string inside it ends the list too.
			int end = strings.IndexOf("");
			if (end >= 0)
			{
				strings.RemoveRange(end, strings.Count - end);
			}
			return strings.ToArray();
		}

		private static string FormatData(RegValueKind kind, byte[] data)
		{
			switch (kind)
			{
				case RegValueKind.String:
				case RegValueKind.ExpandString:
				case RegValueKind.Link:
					return DecodeString(data);
				case RegValueKind.MultiString:
					return String.Join("\n", SplitMultiString(data));
				case RegValueKind.Dword:
					return data.Length >= 4 ? BitConverter.ToUInt32(data, 0).ToString() : "";
				case RegValueKind.DwordBigEndian:
					return data.Length >= 4 ? (((uint)data[0] << 24) | ((uint)data[1] << 16) | ((uint)data[2] << 8) | data[3]).ToString() : "";
				case RegValueKind.Qword:
					return data.Length >= 8 ? BitConverter.ToUInt64(data, 0).ToString() : "";
				default:
					return BitConverter.ToString(data).Replace('-', ' ');
			}
		}

		private static ulong ParseNumber(string s)
		{
			ulong result;
			s = (s ?? "").Trim();
			if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
			{
				if (UInt64.TryParse(s.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out result))
				{
					return result;
				}
				return 0;
			}
			if (UInt64.TryParse(s, out result))
			{
				return result;
			}
			long signed;
			if (Int64.TryParse(s, out signed))
			{
				return unchecked((ulong)signed);
			}
			return 0;
		}

		#endregion
	}
}
