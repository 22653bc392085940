using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.InteropServices.ComTypes;

namespace Alvovio.Diag.Framework {
	public class SdConvert {
		private static string FormatScale(long value, int orders, string label)
		{
			// Each order is 10 bits; for example, 1 becomes a shift of 10, which is 1024.
			orders *= 10;
			if (orders > 60) {
				return "0.00 " + label;
			} else {
				// Two decimal places come from value*100 shifted by the same amount. For 1536 with
				// a shift of 10: 153600>>10 = 150, and 150 % 100 = 50, giving "1.50". value*100
				// can overflow for very large values.
				long cents = ((value * 100 >> orders)) % 100;
				// The "###,###" format prints nothing for 0, so a whole part of zero is written as
				// ".xx".
				return (value >> orders).ToString("###,###") + "." + cents.ToString("00") + " " + label;
			}
		}

		/// <summary>
		/// Formats a number as a size with commas, scientific order and units
		/// </summary>
		/// <param name="size">Number of Bytes</param>
		public static string FormatSize(long size)
		{
			if (size == 0) {
				return "0";
			} else if (size == -size) {
				return FormatSize(size + 1);
			} else if (size < 0) {
				return "-" + FormatSize(-size);
			} else if (size < (1 << 10)) {
				return size.ToString("###,### B");
			} else if (size < (1 << 20)) {
				return FormatScale(size, 1, "KB");
			} else if (size < (1 << 30)) {
				return FormatScale(size, 2, "MB");
			} else if (size < (1L << 40)) {
				return FormatScale(size, 3, "GB");
			} else {
				return FormatScale(size, 4, "TB");
			}
		}

		public static string FormatFreq(int mhz)
		{
			if (mhz == 0) {
				return "0 MHz";
			} else if (mhz < (1 << 10)) {
				return mhz.ToString("###,### MHz");
			} else {
				// Divides by 1024 rather than 1000, so 1536 MHz is shown as "1.50 GHz".
				return FormatScale(mhz, 1, "GHz");
			}
		}

		// Thanks: http://stackoverflow.com/questions/258096/how-do-i-convert-a-system-runtime-interopservices-comtypes-filetime-to-a-system
		public static DateTime ToDateTime(System.Runtime.InteropServices.ComTypes.FILETIME filetime)
		{
			long highBits = filetime.dwHighDateTime;
			long highByte = highBits << 32;
			// The cast to int and the mask keep exactly the low 32 bits, without sign extension.
			long highInt = ((int)filetime.dwLowDateTime & 0xFFFFFFFFL);

			long value = highByte | highInt;

			return DateTime.FromFileTime(value);
		}

		/// <summary>Converts the specified value to the given type T.
		/// If the conversion is not supported, the defaultValue is returned.</summary>
		public static T ChangeType<T>(object value, T defaultValue)
		{
			try {
				return (T)(Convert(typeof(T), value) ?? defaultValue);
			} catch (InvalidCastException) {
				return defaultValue;
			}
		}

		/// <summary>Converts the specified value to the given type T.  
		/// -If the conversion is not supported, InvalidCastException is thrown.
		/// -Handles conversion of null to all numeric types to 0.
		/// -Handles conversion of empty string to all numeric types to 0.
		/// -Handles conversion of numeric "True"/"False" to 1/0 (as opposed to -1/0).</summary>
		public static T ChangeType<T>(object value)
		{
			return (T)(Convert(typeof(T), value) ?? default(T));
		}

		public static object ChangeType(Type t, object value)
		{
			return Convert(t, value);
		}

		private static object Convert(Type type, object value)
		{
			// Null or empty input returns null. The generic callers map that to the default value.
			if (value == null || string.IsNullOrEmpty(value.ToString())) {
				return null;
			}

			Type fromType = value.GetType();

			//if changing to an enumerated type
			if (type.IsEnum) {
				// and the value is of type enumerator
				TypeConverter converter = TypeDescriptor.GetConverter(type);
				if (converter != null && converter.CanConvertFrom(fromType)) {
					return converter.ConvertFrom(value);
				}

				//handle a special database situation where the SQLite store NULL values as
				//an empty string.  You cannot call the below Parse if it is an empty string.
				if (!fromType.Equals(typeof(string))) {
					// A non-string value the enum converter rejects, such as a byte, is converted
					// to the enum type from its underlying numeric value.
					try {
						return Enum.ToObject(type, value);
					} catch (ArgumentException e) {
						return ConvertExceptionHandler(type, value, e);
					}
				} else {
					int tempInt = 0;
					// A numeric string is returned as a boxed int, not as the enum. Casting it to
					// the enum type T then throws InvalidCastException.
					if (int.TryParse(value.ToString(), out tempInt)) {
						return tempInt;
					}
					return GetEnumItem(type, value.ToString());
				}
			}

			//if it is an exact same type, return the value
			if (type.Equals(fromType)) {
				return value;
			}

			//normal convert attempt
			try {
				TypeConverter converter = TypeDescriptor.GetConverter(type);
				return converter.ConvertFrom(value);
			} catch (Exception e) {
				return ConvertExceptionHandler(type, value, e);
			}
		}

		private static object ConvertExceptionHandler(Type t, object value, Exception ex)
		{
			//handle a special database situation where the SQLite store
			//an empty string and we are looking for a null value, in that case return 0
			//because you cannot cast an empty string to be type of int.
			if (t.Equals(typeof(int)) && value.ToString().Length == 0) {
				return 0;
			}

			//Handle a converting "True" to 1, or "False" to 0
			if (value.ToString().ToLower().Equals("true")) {
				// "true" and "false", in any case, are tried again as "1" and "0", so booleans map
				// to 1 and 0 in numeric types.
				return Convert(t, "1");
			}
			if (value.ToString().ToLower().Equals("false")) {
				return Convert(t, "0");
			}

			if (t.Equals(typeof(System.String))) {
				return value.ToString();
			} else {
				throw new InvalidCastException("Unable to convert '" + value.ToString() + "' to " + t.ToString());
			}
		}

		public static string FromList(List<string> list, string delim)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string item in list) {
				// Empty strings add nothing to the output, so until the first non-empty item no
				// delimiter is added and leading empty items leave no trace.
				if (sb.Length != 0 && !string.IsNullOrEmpty(delim)) {
					sb.Append(delim);
				}
				sb.Append(item);
			}
			return sb.ToString();
		}

		public static string FromList(string[] list, string delim)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string item in list) {
				if (sb.Length != 0 && !string.IsNullOrEmpty(delim)) {
					sb.Append(delim);
				}
				sb.Append(item);
			}
			return sb.ToString();
		}

		public static T GetEnumItem<T>(string name)
		{
			return (T)SdConvert.GetEnumItem(typeof(T), name);
		}

		public static object GetEnumItem(Type type, string name)
		{
			try {
				foreach (string enumName in Enum.GetNames(type)) {
					// The name must match exactly, case included. Any failure in the lookup ends
					// as ArgumentException.
					if (enumName.Equals(name)) {
						return Enum.Parse(type, enumName);
					}
				}
			} catch (Exception) {
			}
			throw new ArgumentException("Enum item not found. Type: " + type.ToString() + " Name: " + name);
		}

		/// <summary>
		/// Converts hex e.g. "0x100", "100h", or "F1"
		/// Does no error checking.  May throw an exception.
		/// </summary>
		/// <param name="hex">string in hex with optional prefix/suffix</param>
		/// <returns></returns>
		public static byte[] HexToBytes(string hex)
		{
			if (string.IsNullOrEmpty(hex)) {
				return null;
			} else if (hex.StartsWith("0x")) {
				hex = hex.Substring(2);
			} else if (hex.EndsWith("h")) {
				hex = hex.Substring(0, hex.Length - 1);
			}

			if (hex == "") {
				throw new ArgumentException("Invalid hex string: Contains no digits.");
			}

			// A single digit is padded, so "F" becomes 0x0F. Longer odd-length strings are
			// rejected.
			if (hex.Length == 1) {
				hex = "0" + hex;
			}

			if (hex.Length % 2 != 0) {
				throw new ArgumentException("Invalid hex string: Contains an odd number of digits.");
			}

			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++) {
				bytes[i] = byte.Parse(hex.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
			}

			return bytes;
		}

		public static int TryHexToInt(string hex, out int value)
		{
			value = 0;
			if (string.IsNullOrEmpty(hex)) {
				return 0;
			}
			int length = 0;
			// Reads at most 8 leading hex digits and stops at the first other character. The
			// return value is the number of characters used.
			while (length < 8 && length < hex.Length) {
				char c = hex[length];
				if ((c >= '0' && c <= '9') ||
					 (c >= 'A' && c <= 'F') ||
					 (c >= 'a' && c <= 'f')) {
					length++;
				} else {
					break;
				}
			}
			if (length > 0) {
				// Parsing as uint allows values up to FFFFFFFF. The unchecked cast then wraps them
				// to negative ints, for example FFFFFFFF becomes -1.
				value = (int)uint.Parse(hex.Substring(0, length), System.Globalization.NumberStyles.HexNumber);
			}
			return length;
		}
	}
}
