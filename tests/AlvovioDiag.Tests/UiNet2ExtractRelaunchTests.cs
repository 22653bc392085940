using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Help;
using Alvovio.Help.Globals;
using Xunit;

namespace Alvovio.Diag.Tests
{
	/// <summary>
	/// The start modes of the Windows Forms front end that work on a session made before: extracting from a
	/// saved report, going on after a reboot, and the wizard. Each start runs in UiNet2Probe (see UiNet2Tests),
	/// from a report that a start of the program made and saved.
	/// </summary>
	public class UiNet2ExtractRelaunchTests
	{
		[Fact]
		public void ExtractFilesWritesTheFilesTheReportCollected()
		{
			string dir = ProgramCopy.Make();
			try
			{
				string collected = Path.Combine(dir, "EPClient.log");
				File.WriteAllText(collected, "scan engine started");
				string report = Report(dir, collected);
				string dest = Path.Combine(dir, "files");

				Assert.Empty(ProgramCopy.Probe(dir, "-extractfiles \"" + report + "\" -dest \"" + dest + "\"", Registry(dir), "message: "));

				string extracted = Directory.GetFiles(dest, "EPClient.log", SearchOption.AllDirectories).Single();
				Assert.Equal("scan engine started", File.ReadAllText(extracted));
			}
			finally
			{
				ProgramCopy.Delete(dir);
			}
		}

		[Fact]
		public void ExtractFilesEndsWithItsReasonWhenThereIsNothingToExtract()
		{
			string dir = ProgramCopy.Make();
			try
			{
				string report = Report(dir, null);

				Assert.Equal(new[] { "No saved report to extract from." }, ProgramCopy.Probe(dir, "-extractfiles", Registry(dir), "message: "));
				List<string> messages = ProgramCopy.Probe(dir, "-extractfiles \"" + report + "\" -dest \"" + dir + "\"", Registry(dir), "message: ");
				Assert.Equal("The report holds no collected files: " + report, messages.Single());
			}
			finally
			{
				ProgramCopy.Delete(dir);
			}
		}

		[Fact]
		public void ExtractEvtLogsWritesEachLogOfTheReport()
		{
			string dir = ProgramCopy.Make();
			try
			{
				string report = Report(dir, null);
				string dest = Path.Combine(dir, "logs");

				// The probe ends with exit code 0: no database is left to the finalizer.
				Assert.Empty(ProgramCopy.Probe(dir, "-extractevtlogs \"" + report + "\" -dest \"" + dest + "\"", Registry(dir), "message: "));

				string[] lines = File.ReadAllLines(Path.Combine(dest, "Application.txt"));
				Assert.Equal("Date\tType\tSource\tEventID\tComputer\tUser\tMessage", lines[0]);
				Assert.Contains(lines, l => l.Contains("\tAlvovioDiagTest\t7\t") && l.EndsWith("\tThe scan engine stopped."));
			}
			finally
			{
				ProgramCopy.Delete(dir);
			}
		}

		[Fact]
		public void RelaunchGoesOnWithTheProductsOfTheSessionOnce()
		{
			string dir = ProgramCopy.Make();
			try
			{
				List<string> before = ProgramCopy.Probe(dir, "report \"" + dir + "\"", Registry(dir), "product: ");

				List<string> after = ProgramCopy.Probe(dir, "-relaunch \"" + Path.Combine(dir, "session.sdb") + "\"", Registry(dir), "product: ");

				Assert.Contains("MsftOs", after);
				Assert.Equal(before.OrderBy(p => p), after.OrderBy(p => p));
			}
			finally
			{
				ProgramCopy.Delete(dir);
			}
		}

		[Theory]
		[InlineData("-wizprod")]
		[InlineData("-wizqa")]
		[InlineData("-wizno")]
		public void WizardOptionsStartTheWizard(string option)
		{
			StartupSymHelp startup = new StartupSymHelp(new CmdLine(new[] { "AlvovioDiagUiNet2.exe", option }));

			Assert.Equal(RunMode.Wizard, startup.RunMode);
		}

		[Fact]
		public void WizardScansTheTickedProductsBeforeTheSavePage()
		{
			string dir = ProgramCopy.Make();
			try
			{
				List<string> lines = ProgramCopy.Probe(dir, "wizard MsftOs_LT EPClient_LT", Registry(dir), "");

				// With no product ticked Next stays on the product page; with two it scans them and shows the Save page.
				Assert.Equal(new[] { "page: Select Product", "page: Save" }, lines.Where(l => l.StartsWith("page: ")));
				Assert.Equal(new[] { "report: EPClient", "report: MsftOs" }, lines.Where(l => l.StartsWith("report: ")).OrderBy(l => l));
			}
			finally
			{
				ProgramCopy.Delete(dir);
			}
		}

		/// <summary>
		/// The registry of the test machine, copied into dir once.
		/// </summary>
		static string Registry(string dir)
		{
			string registry = Path.Combine(dir, "registry");
			if (!Directory.Exists(registry))
			{
				ProgramCopy.CopyDir(Path.Combine(Path.GetDirectoryName(typeof(UiNet2ExtractRelaunchTests).Assembly.Location), "registry"), registry);
			}
			return registry;
		}

		/// <summary>
		/// A report saved by a start of the program in dir, with the file given (if any) collected.
		/// </summary>
		static string Report(string dir, string collected)
		{
			ProgramCopy.Probe(dir, "report \"" + dir + "\"" + (collected != null ? " \"" + collected + "\"" : ""), Registry(dir), "product: ");
			return Directory.GetFiles(dir, "*.sdbz").Single();
		}
	}
}
