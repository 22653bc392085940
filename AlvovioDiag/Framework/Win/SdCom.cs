/*
 * Sets process-wide COM security and gives derived classes helpers for COM-style getters that
 * return an Int32 status. Get and GetStrings turn those calls into plain values, falling back to a
 * default or a partial list on failure. DecodeTimeSpan and DecodeDateTime turn text into TimeSpan
 * and DateTime, returning zero or MinValue when it cannot be read.
 */
namespace Alvovio.Diag.Framework.Win
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	using Alvovio.Diag.Framework.WinApi;

	public class
	SdCom
	{
		/// <summary>
		///   Sets the COM security of the process: calls are authenticated at packet privacy and
		///   servers may impersonate this program, as WMI and the Task Scheduler need.
		/// </summary>
		///
		/// <remarks>
		///   Must be called before the process makes any COM call; a second call, or one after
		///   COM has set the defaults (RPC_E_TOO_LATE), leaves the security as it is.
		/// </remarks>
		public static void
		InitializeSecurity ()
		{
			const Int32 RPC_C_AUTHN_LEVEL_PKT_PRIVACY = 6;
			const Int32 RPC_C_IMP_LEVEL_IMPERSONATE = 3;
			const Int32 EOAC_NONE = 0;
			const Int32 RPC_E_TOO_LATE = unchecked((Int32)0x80010119);

			Int32 hr = CoInitializeSecurity(IntPtr.Zero, -1, IntPtr.Zero, IntPtr.Zero, RPC_C_AUTHN_LEVEL_PKT_PRIVACY,
			                                RPC_C_IMP_LEVEL_IMPERSONATE, IntPtr.Zero, EOAC_NONE, IntPtr.Zero);
			// Negative HRESULTs are failures, and any failure other than RPC_E_TOO_LATE is raised
			// as an exception.
			if (hr < 0 && hr != RPC_E_TOO_LATE) {
				Marshal.ThrowExceptionForHR(hr);
			}
		}

		[DllImport("ole32.dll")]
		private static extern Int32 CoInitializeSecurity (IntPtr pSecDesc, Int32 cAuthSvc, IntPtr asAuthSvc, IntPtr pReserved1,
		                                                  Int32 dwAuthnLevel, Int32 dwImpLevel, IntPtr pAuthList,
		                                                  Int32 dwCapabilities, IntPtr pReserved3);

		protected delegate Int32 GetFn<T> (out T value);

		/// <summary>
		/// Only a result of exactly 0 returns the value; any other code, positive ones included, or
		/// an exception from the call yields default_value.
		/// </summary>
		protected static T
		Get<T> (GetFn<T> function, T default_value)
		{
			try {
				T t;
				Int32 result = function(out t);
				if (result == 0) {
					return t;
				}
			}
			catch (Exception) {
			}

			return default_value;
		}

		protected delegate Int32 GetStringArrayFn (UInt32 count_to_get, out IntPtr array, out UInt32 count);

		protected static List<String>
		GetStrings (GetStringArrayFn function)
		{
			var list = new List<String>();

			try {
				IntPtr array;
				UInt32 count;
				// Asks for one string per call and stops on a non-zero result or a count other
				// than 1; each string and its one-slot array are freed after copying, and an
				// exception keeps the strings read so far.
				while (function(1, out array, out count) == 0 && count == 1) {
					IntPtr p = Marshal.ReadIntPtr(array);
					list.Add(Marshal.PtrToStringUni(p));
					Marshal.FreeCoTaskMem(p);
					Marshal.FreeCoTaskMem(array);
				}
			}
			catch (Exception) {
			}

			return list;
		}

		/// <summary>
		/// Parses a duration such as PT5M; state is odd while digits are pending and rises through
		/// Y, M, D, T, H, M, S, so units must come in that order. Any other character, no leading
		/// P, or a D not directly followed by T gives TimeSpan.Zero, so P1D alone yields zero.
		/// </summary>
		protected TimeSpan
		DecodeTimeSpan (String s)
		{
			if (s == null)
				return TimeSpan.Zero;

			Int32 Y = 0;
			Int32 M = 0;
			Int32 D = 0;
			Int32 h = 0;
			Int32 m = 0;
			Int32 secs = 0;

			Int32	state = 0;
			Int32	num = 0;
			if (!s.StartsWith("P")) {
				return TimeSpan.Zero;
			}
			else {
				for (Int32 i = 1; i < s.Length; i++) {
					switch (s[i]) {
					  case 'Y':  // Year
						if (state != 1) return TimeSpan.Zero;
						Y = num;
						num = 0;
						state++;
						break;

					  case 'M':  // Month or Minute
						if ((state & 1) == 0 || state == 5 || state > 9) return TimeSpan.Zero;
						// States 1 and 3 come before T, so M there means months; states 7 and 9
						// come after T and mean minutes.
						if (state <= 3) {
							// Month
							M = num;
						}
						else {
							// Minute
							m = num;
						}
						num = 0;
						state++;
						break;

					  case 'D':
						if ((state & 1) == 0 || state > 5) return TimeSpan.Zero;
						// Skip an expected 'T'
						i++;
						if ((i == s.Length) || (s[i] != 'T')) return TimeSpan.Zero;
						D = num;
						num = 0;
						state = 6;
						break;

					  case 'T':
						if ((state & 1) == 1) return TimeSpan.Zero;
						if (state > 4) return TimeSpan.Zero;
						state = 6;
						break;

					  case 'H':  // Hour
						if (state != 7) return TimeSpan.Zero;
						h = num;
						num = 0;
						state++;
						break;

					  case 'S':  // Second
						if ((state != 7) && (state != 9) && (state != 11)) return TimeSpan.Zero;
						secs = num;
						num = 0;
						state++;
						break;

					  default: // Numeral
						if ((s[i] < '0') || (s[i] > '9')) return TimeSpan.Zero;
						if (state > 11) return TimeSpan.Zero;
						num *= 10;
						num += s[i] - '0';
						state |= 1;
						break;
					}
				}

				// Years count as 365 days and months as 30; P1DT2H30M traces to D=1, h=2, m=30,
				// giving 1.02:30:00, while digits after the last unit are dropped.
				return new TimeSpan((Y * 365) + (M * 30) + D, h, m, secs);
			}
		}

		protected DateTime
		DecodeDateTime (String s)
		{
			if (s == null)
				return DateTime.MinValue;

			try {
				// Parses with the current culture; text it cannot read yields DateTime.MinValue.
				return DateTime.Parse(s);
			}
			catch (Exception) {
			}

			return DateTime.MinValue;
		}
	}
}
