using System;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Ui.Net2;
using Alvovio.Help;
using Alvovio.Help.Globals;
using Alvovio.Help.UI;

namespace Alvovio.Diag.Tests
{
	/// <summary>
	/// Placed beside AlvovioDiagUiNet2.exe, it runs a step of the program's start and prints what came of it,
	/// one item a line:
	///   verify    DllVerify.VerifyAll: nothing when the start may go on, else "failure: " and each failure;
	///   products  the start as Program.Main runs it up to the main window, which fills the product list of
	///             its products pane: "installed: " and the short name of each product listed as installed.
	/// </summary>
	static class Probe
	{
		static int Main(string[] args)
		{
			switch (args.Length > 0 ? args[0] : "")
			{
				case "verify":
					// In an app domain of its own (no entry assembly there), DllVerify checks the program
					// itself, as when it starts, rather than this probe.
					AppDomain domain = AppDomain.CreateDomain("verify", null, AppDomain.CurrentDomain.SetupInformation);
					domain.DoCallBack(Verify);
					string[] failures = (string[])domain.GetData(FailuresKey);
					foreach (string failure in failures ?? new string[0])
					{
						Console.WriteLine("failure: " + failure);
					}
					return 0;

				case "products":
					Start();
					BrileRoUi2.Current.FillProductList();
					foreach (Product product in AppUi.Current.InstalledProductList)
					{
						Console.WriteLine("installed: " + product.ShortName);
					}
					End();
					return 0;

				case "report":
				case "-extractfiles":
				case "-extractevtlogs":
				case "-relaunch":
					return ExtractRelaunchProbe.Run(args);

				case "wizard":
					return WizardProbe.Run(args);

				default:
					Console.Error.WriteLine("usage: UiNet2Probe.exe verify|products|report|-extractfiles|-extractevtlogs|-relaunch|wizard");
					return 2;
			}
		}

		const string FailuresKey = "DllVerify.Failures";

		/// <summary>
		/// Program.Main up to its switch on the run mode.
		/// </summary>
		internal static StartupSymHelp Start(params string[] options)
		{
			CmdLine cmdLine = new CmdLine(new[] { typeof(DllVerify).Assembly.Location }.Concat(options).ToArray());
			BrileRoUi2.Current.CreateSingleton();
			string ignore = SymHelp.Current.ToString();

			StartupSymHelp startup = new StartupSymHelp(cmdLine);
			startup.Initialize(new UiProperties("Alvovio Diagnostic Tool", cmdLine, UiDotNet.NET_2_0));
			startup.DetectInstalledProducts();
			return startup;
		}

		/// <summary>
		/// The end of Program.Main.
		/// </summary>
		internal static void End()
		{
			CommonEvents.DoDuringAppShutdown();
			if (UserSdb.Current != null)
				UserSdb.Current.Dispose();
			if (SymHelpProperties.Current.PrivateTempDir != null)
				SymHelpProperties.Current.PrivateTempDir.Dispose();
		}

		static void Verify()
		{
			try
			{
				DllVerify.VerifyAll();
			}
			catch (DllVerifyException ex)
			{
				AppDomain.CurrentDomain.SetData(FailuresKey, ex.Failures.ToArray());
			}
		}
	}
}
