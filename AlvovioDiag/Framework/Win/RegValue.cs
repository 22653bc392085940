namespace Alvovio.Diag.Framework.Win
{
	using System;
	using System.Collections.Generic;
	using System.Text;

	/// <summary>
	///   A named registry value: its kind and its data in the form the registry stores it.
	/// </summary>
	///
	/// <remarks>
	///   <see cref="Data"/> holds the raw bytes, e.g. a <c>REG_SZ</c> as UTF-16 text with its
	///   terminating null and a <c>REG_DWORD</c> as four little-endian bytes.
	///   <see cref="GetValue"/> returns the data as the .NET type given by
	///   <see cref="StRegEnum.GetDataType(RegValueKind)"/>.
	/// </remarks>
	public class
	RegValue
	{
		public
		RegValue (String name, RegValueKind kind, Byte[] data)
		{
			Name = name ?? "";
			Kind = kind;
			Data = data ?? new Byte[0];
		}

		/// <summary>Gets the value name; the default value of a key has the empty name.</summary>
		public String Name { get; private set; }

		public RegValueKind Kind { get; private set; }

		/// <summary>Gets the raw data.</summary>
		public Byte[] Data { get; private set; }

		/// <summary>
		///   Gets the data as a <c>String</c> (string kinds), <c>Int32</c> (dword kinds),
		///   <c>Int64</c> (qword), <c>String[]</c> (multi-string) or a copy of the bytes
		///   (other kinds).
		/// </summary>
		public Object
		GetValue ()
		{
			switch (Kind) {
			  case RegValueKind.String:
			  case RegValueKind.ExpandString:
			  case RegValueKind.Link:
				return DecodeString(Data, 0, Data.Length);

			  case RegValueKind.Dword:
				return (Data.Length >= 4) ? BitConverter.ToInt32(Data, 0) : 0;

			  case RegValueKind.DwordBigEndian:
				return (Data.Length >= 4) ? (Data[0] << 24) | (Data[1] << 16) | (Data[2] << 8) | Data[3] : 0;

			  case RegValueKind.Qword:
				return (Data.Length >= 8) ? BitConverter.ToInt64(Data, 0) : 0L;

			  case RegValueKind.MultiString:
				return DecodeMultiString(Data);

			  default:
				return (Byte[])Data.Clone();
			}
		}

		/// <summary>
		///   Returns the data as text: strings as they are, numbers in decimal, the strings of a
		///   multi-string one per line and other data as hex bytes (<c>01 0a ff</c>).
		/// </summary>
		public override String
		ToString ()
		{
			Object value = GetValue();

			if (value is String[])
				return String.Join(Environment.NewLine, (String[])value);

			if (value is Byte[]) {
				Byte[] bytes = (Byte[])value;
				var text = new StringBuilder(bytes.Length * 3);
				foreach (Byte b in bytes) {
					if (text.Length > 0)
						text.Append(' ');
					text.Append(b.ToString("x2"));
				}
				return text.ToString();
			}

			return Convert.ToString(value);
		}

		/// <summary>
		///   Decodes UTF-16 text up to its first null character.
		/// </summary>
		private static String
		DecodeString (Byte[] data, Int32 offset, Int32 count)
		{
			String s = Encoding.Unicode.GetString(data, offset, count & ~1);
			Int32 end = s.IndexOf('\0');
			return (end < 0) ? s : s.Substring(0, end);
		}

		private static String[]
		DecodeMultiString (Byte[] data)
		{
			// The strings are null-terminated one after another, and an empty string ends the
			// list.
			var strings = new List<String>();
			String all = Encoding.Unicode.GetString(data, 0, data.Length & ~1);
			foreach (String s in all.Split('\0')) {
				if (s.Length == 0)
					break;
				strings.Add(s);
			}
			return strings.ToArray();
		}

		/// <summary>
		///   Encodes text as UTF-16 with a terminating null, the form of <c>REG_SZ</c> data.
		/// </summary>
		internal static Byte[]
		EncodeString (String s)
		{
			return Encoding.Unicode.GetBytes((s ?? "") + "\0");
		}
	}

	/// <summary>A <c>REG_DWORD</c> value.</summary>
	public class
	RegDword : RegValue
	{
		public
		RegDword (String name, UInt32 value)
			: base (name, RegValueKind.Dword, BitConverter.GetBytes(value))
		{
		}
	}

	/// <summary>A <c>REG_QWORD</c> value.</summary>
	public class
	RegQword : RegValue
	{
		public
		RegQword (String name, UInt64 value)
			: base (name, RegValueKind.Qword, BitConverter.GetBytes(value))
		{
		}
	}

	/// <summary>A <c>REG_SZ</c> value.</summary>
	public class
	RegString : RegValue
	{
		public
		RegString (String name, String value)
			: base (name, RegValueKind.String, EncodeString(value))
		{
		}
	}
}
