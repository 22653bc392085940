using System;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Summary of the scanned operating system for the telemetry server. The collectors fill the
	/// properties while they run; SendPing sends them all as one silent ping.
	/// </summary>
	public class OsInfo : Ping
	{
		private static readonly object padlock = new object();
		private static OsInfo _Current;

		/// <summary>
		/// The one instance of this process, made on first use.
		/// </summary>
		public static OsInfo Current
		{
			get
			{
				lock (padlock)
				{
					if (_Current == null)
						_Current = new OsInfo();
					return _Current;
				}
			}
		}

		private OsInfo()
			: base()
		{
			Module = "OsInfo";
		}

		public string OsName { get; set; }
		public string OsType { get; set; }
		public string OsPlatformType { get; set; }
		public string OsArch { get; set; }
		public string OsEnglishName { get; set; }
		public string OsIsoLang { get; set; }
		public string DotNet { get; set; }
		public string DotNetMax { get; set; }
		public string DotNetCLR { get; set; }

		/// <summary>
		/// Adds every property as a parameter, unset ones as empty text, and sends the ping.
		/// </summary>
		public void SendPing()
		{
			ParameterList.Add(new Parameter("Os_Name", OsName ?? string.Empty));
			ParameterList.Add(new Parameter("Os_Type", OsType ?? string.Empty));
			ParameterList.Add(new Parameter("Os_PlatformType", OsPlatformType ?? string.Empty));
			ParameterList.Add(new Parameter("Os_Arch", OsArch ?? string.Empty));
			ParameterList.Add(new Parameter("Os_EnglishName", OsEnglishName ?? string.Empty));
			ParameterList.Add(new Parameter("Os_IsoLang", OsIsoLang ?? string.Empty));
			ParameterList.Add(new Parameter("DotNet", DotNet ?? string.Empty));
			ParameterList.Add(new Parameter("DotNet_Max", DotNetMax ?? string.Empty));
			ParameterList.Add(new Parameter("DotNet_CLR", DotNetCLR ?? string.Empty));
			SendSilentPing();
		}
	}
}
