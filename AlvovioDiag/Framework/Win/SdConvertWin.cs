namespace Alvovio.Diag.Framework.Win
{
	using System;
	using System.Runtime.InteropServices.ComTypes;

	static
	public class
	SdConvertWin
	{
		//
		// Convert FILETIME to DateTime.
		//
		public static DateTime
		ToDateTime (this FILETIME ft)
		{
			Int64 hft = ft.dwHighDateTime;
			hft <<= 32;
			// The cast to UInt32 stops a negative low part from sign-extending over the high 32
			// bits.
			hft |= (UInt32)ft.dwLowDateTime;
			try {
				return DateTime.FromFileTimeUtc(hft);
			} catch {
				// Out-of-range file times give DateTime.MinValue instead of throwing.
				return new DateTime();
			}
		}

		//
		// Construct a signed 64-bit number from two 32-bit parts.
		//
		public static Int64
		MakeLong (Int32 high, UInt32 low)
		{
			// low is unsigned, so it fills the bottom 32 bits without touching the sign from high.
			return ((Int64)high << 32) | low;
		}

		//
		// Construct an unsigned 64-bit number from two 32-bit parts.
		//
		public static UInt64
		MakeUlong (UInt32 high, UInt32 low)
		{
			return ((UInt64)high << 32) | low;
		}

		//
		// Format a 64-bit integer as a string with appropriate size suffixes.
		//
		public static String
		FormatSize (UInt64 size)
		{
			UInt64 integer = 0;
			UInt64 fraction = 0;
			String desc = "?";
			String s = "";

			if (size == 0) {
				s = "0";
			}
			else if (size < 1024) {
				s = size.ToString("###,### B");
			}
			else {
				if (size < 1048576) {
					integer = size / 1024;
					// Two decimal places, truncated: 1536 bytes gives 1 and 50, shown as "1.50
					// KB".
					fraction = (size * 100 / 1024) % 100;
					desc = "KB";
				}
				else if (size < 1024 * 1024 * 1024) {
					integer = size / 1048576;
					fraction = (size * 100 / 1048576) % 100;
					desc = "MB";
				}
				else if (size < 1099511627776) {
					integer = size / 1073741824;
					fraction = (size * 100 / 1073741824) % 100;
					desc = "GB";
				}
				else if (size >= 1099511627776) {
					integer = size / 1099511627776;
					// size * 100 overflows UInt64 above about 184 PB, giving a wrong fraction at
					// such sizes.
					fraction = (size * 100 / 1099511627776) % 100;
					desc = "TB";
				}

				s = integer.ToString("###,###") + "." + fraction.ToString("00") + " " + desc;
			}

			return s;
		}
	}
}
