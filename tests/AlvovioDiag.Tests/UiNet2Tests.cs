using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alvovio.Diag.Framework;
using Alvovio.Help;
using Alvovio.Help.Globals;
using Xunit;

namespace Alvovio.Diag.Tests
{
	/// <summary>
	/// The Windows Forms front end (AlvovioDiagUiNet2.exe) as a user starts it. The start runs in a process of
	/// its own (UiNet2Probe.exe, put beside the program) from a copy of the program's folder: its DLLs,
	/// plugins.xml, the template database, the native stand-ins and AlvovioDiag.dll.config.
	/// </summary>
	public class UiNet2Tests
	{
		[Theory]
		[InlineData(new string[0], RunMode.Default)]
		[InlineData(new[] { "-s" }, RunMode.Silent)]
		[InlineData(new[] { "-extractfiles", "/tmp/PC01.sdz", "-dest", "/tmp/out" }, RunMode.ExtractFiles)]
		[InlineData(new[] { "-extractevtlogs", "/tmp/PC01.sdz", "-dest", "/tmp/out" }, RunMode.ExtractEvtLogs)]
		[InlineData(new[] { "-disable" }, RunMode.DebugCommand)]
		[InlineData(new[] { "-relaunch", "/tmp/PC01.sdb" }, RunMode.ReopenSdb)]
		[InlineData(new[] { "-open", "/tmp/PC01.sdz" }, RunMode.ReopenSdbReadOnly)]
		public void CommandLineReachesItsRunMode(string[] options, RunMode expected)
		{
			List<string> args = new List<string> { "AlvovioDiagUiNet2.exe" };
			args.AddRange(options);

			StartupSymHelp startup = new StartupSymHelp(new CmdLine(args.ToArray()));

			Assert.Equal(expected, startup.RunMode);
		}

		[Fact]
		public void StartRefusedWhenAnAssemblyIsMissing()
		{
			string dir = ProgramCopy.Make();
			try
			{
				Assert.Empty(ProgramCopy.Probe(dir, "verify", null, "failure: "));

				File.Delete(Path.Combine(dir, "AlvovioDiagProducts.dll"));
				List<string> failures = ProgramCopy.Probe(dir, "verify", null, "failure: ");

				Assert.Contains(failures, f => f.Contains("AlvovioDiagProducts"));
			}
			finally
			{
				ProgramCopy.Delete(dir);
			}
		}

		[Fact]
		public void StartLoadsPluginsAndListsTheInstalledProducts()
		{
			string dir = ProgramCopy.Make();
			try
			{
				// The test machine gets a product besides the operating system: SQL Server Native Client.
				string registry = Path.Combine(dir, "registry");
				ProgramCopy.CopyDir(Path.Combine(Path.GetDirectoryName(typeof(UiNet2Tests).Assembly.Location), "registry"), registry);
				string key = Path.Combine(registry, "LocalMachine", "software", "microsoft", "microsoft sql native client", "currentversion");
				Directory.CreateDirectory(key);
				File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"Version\" type=\"string\">9.00.4035.00</value></values>");

				List<string> installed = ProgramCopy.Probe(dir, "products", registry, "installed: ");

				Assert.Contains("MsftOs", installed);
				Assert.Contains("MsftSQLNC", installed);
				Assert.DoesNotContain("SYVENOR", installed);
			}
			finally
			{
				ProgramCopy.Delete(dir);
			}
		}
	}

	/// <summary>
	/// A copy of the program's folder, and the probe process that runs the program's start from it.
	/// </summary>
	static class ProgramCopy
	{
		/// <summary>
		/// The output folder of the AlvovioDiagUiNet2 project, in the configuration the tests were built in.
		/// </summary>
		static string ProgramDir()
		{
			string testDir = Path.GetDirectoryName(typeof(ProgramCopy).Assembly.Location);
			string framework = Path.GetFileName(testDir);
			string configuration = Path.GetFileName(Path.GetDirectoryName(testDir));
			for (DirectoryInfo dir = new DirectoryInfo(testDir); dir != null; dir = dir.Parent)
			{
				if (File.Exists(Path.Combine(dir.FullName, "AlvovioDiagUiNet2", "AlvovioDiagUiNet2.csproj")))
				{
					return Path.Combine(dir.FullName, "AlvovioDiagUiNet2", "bin", configuration, framework);
				}
			}
			throw new DirectoryNotFoundException("AlvovioDiagUiNet2 project not found above " + testDir);
		}

		public static string Make()
		{
			string dir = Path.Combine(Path.GetTempPath(), "alvdiag-ui2-" + Guid.NewGuid().ToString("N"));
			CopyDir(ProgramDir(), dir);
			string probe = Path.Combine(Path.GetDirectoryName(typeof(ProgramCopy).Assembly.Location), "UiNet2Probe.exe");
			File.Copy(probe, Path.Combine(dir, "UiNet2Probe.exe"));
			return dir;
		}

		public static void CopyDir(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(to, file.Substring(from.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
		}

		public static void Delete(string dir)
		{
			try
			{
				Directory.Delete(dir, true);
			}
			catch (IOException)
			{
			}
		}

		/// <summary>
		/// Runs UiNet2Probe.exe in dir with the step given (under Mono where the tests run under Mono, with
		/// MONO_IOMAP=all and the registry given, as the README's start command, and dir/temp as its temp
		/// folder) and returns its output
		/// lines that start with prefix, without it. The probe must end within two minutes, with exit code 0.
		/// </summary>
		public static List<string> Probe(string dir, string step, string registry, string prefix)
		{
			bool mono = Type.GetType("Mono.Runtime") != null;
			string exe = Path.Combine(dir, "UiNet2Probe.exe");
			// The wizard's forms need a display: under Mono the probe gets one of Xvfb.
			string display = mono && step.StartsWith("wizard") ? "-a mono " : null;
			ProcessStartInfo start = new ProcessStartInfo(display != null ? "xvfb-run" : mono ? "mono" : exe, display + (mono ? "\"" + exe + "\" " : "") + step);
			start.WorkingDirectory = dir;
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			// The session database is named by machine and second in the temp folder: the probe gets a temp
			// folder of its own, so that it never meets the tests' databases.
			string temp = Path.Combine(dir, "temp");
			Directory.CreateDirectory(temp);
			start.EnvironmentVariables["TMPDIR"] = temp;
			start.EnvironmentVariables["TMP"] = temp;
			start.EnvironmentVariables["TEMP"] = temp;
			if (registry != null)
			{
				start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
			}

			using (Process process = Process.Start(start))
			{
				Task<string> error = process.StandardError.ReadToEndAsync();
				string output = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(120000), "UiNet2Probe " + step + " did not end");
				Assert.True(process.ExitCode == 0, "UiNet2Probe " + step + " ended with " + process.ExitCode + ": " + error.Result);
				return output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length)).ToList();
			}
		}
	}
}
