namespace Alvovio.Diag.Framework.Win
{
	using System;

	using Alvovio.Diag.Framework.WinApi;

	using OsArchitecture = global::Alvovio.Diag.Framework.SdOs.OsArchitecture;

	public class
	SdOs
	{
		private static OsArchitecture? _architecture = null;

		public static OsArchitecture Architecture
		{
			get {
				// We use an architecture variable to reduce API calls.

				if (_architecture != null) {
					return _architecture.Value;
				}
				// A 64-bit process can only run on a 64-bit OS, so no API call is needed.
				if (IntPtr.Size == 8) {
					_architecture = OsArchitecture.x64;
					return OsArchitecture.x64;
				}
				else {
					Boolean iswow64 = false;

					// A 32-bit process under WOW64 means the OS is 64-bit; if the call fails the
					// OS is taken as x86.
					if (Process.IsWow64Process(Process.GetCurrentProcess(), ref iswow64)) {
						if (iswow64) {
							_architecture = OsArchitecture.x64;
							return OsArchitecture.x64;
						}
					}
				}

				_architecture = OsArchitecture.x86;
				return OsArchitecture.x86;
			}
		}

		public static String
		ExpandNativeEnvironmentVariables (String s)
		{
			// On 32-bit architecture, just do normal expansion.  Otherwise, the paths are always
			// wrong on a 32-bit DalreLin.exe.

			if (Architecture == OsArchitecture.x86) {
				return Environment.ExpandEnvironmentVariables(s);
			}

			// On 64-bit architecture, if it's a path file in the format: "abc%ProgramFiles%def"
			// we should split the path file by character '%', then we get: [abc, ProgramFiles, def]
			// then if the item of the splitted array is ProgramFiles or CommonProgramFiles, we
			// replace it with ProgramW6432 or CommonProgramW6432.
			//
			// Finally we get the expanded path by "abc" + Environment.GetEnvironmentVariable("ProgramW6432") + "def";

			char[] splitter = { '%' };
			// After splitting on '%', odd-indexed items sit between percent signs and are variable
			// names; "a%ProgramFiles%b" gives [a, ProgramFiles, b].
			String[] x = s.Split(splitter);
			String str_name = "";
			Boolean snatched = false;

			foreach (String variable_name_in_percent in x) {
				if (snatched) {
					// Snatch the item!
					String variable_name = variable_name_in_percent;

					// A 32-bit process sees the x86 folders under ProgramFiles; the W6432
					// variables give the native 64-bit folders.
					if (variable_name.Equals("ProgramFiles", StringComparison.OrdinalIgnoreCase)) {
						variable_name = "ProgramW6432";
					}
					else if (variable_name.Equals("CommonProgramFiles", StringComparison.OrdinalIgnoreCase)) {
						variable_name = "CommonProgramW6432";
					}

					String value = Environment.GetEnvironmentVariable(variable_name);

					if (value != null) {
						// Do the expansion for "arch-dependent variables".

						str_name += value;
						snatched = false;
					}
					else {
						// Add the '%' character back and continue to next item.
						str_name += "%" + variable_name_in_percent;
						continue;
					}
				}
				else {
					// Not snatch.  Just put it back.

					str_name += variable_name_in_percent;
					snatched = true;
					continue;
				}
			}

			return str_name;
		}
	}
}
