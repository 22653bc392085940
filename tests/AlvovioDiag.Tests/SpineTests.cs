using System;
using System.IO;
using Alvovio.Diag.Framework;
using Xunit;

namespace Alvovio.Diag.Tests
{
	/// <summary>The app of a test: its execution directory is a temp folder holding the template database.</summary>
	public class TestApp : App
	{
		public TestApp()
		{
			string binDir = Path.GetDirectoryName(typeof(TestApp).Assembly.Location);
			ExecutionDir = Path.Combine(Path.GetTempPath(), "alvdiag-app-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(ExecutionDir);
			File.Copy(Path.Combine(binDir, "Sdb.SdDb"), Path.Combine(ExecutionDir, "Sdb.SdDb"));
		}

		/// <summary>A started app of its own (it becomes App.Current), with a fresh session database.</summary>
		public static TestApp New()
		{
			for (int attempt = 1; ; attempt++)
			{
				TestApp app = new TestApp();
				try
				{
					app.InitAppInBackground();
					return app;
				}
				catch (IOException) when (attempt < 4)
				{
					// The session database is named after the machine and the second it was made in.
					System.Threading.Thread.Sleep(1000 - DateTime.Now.Millisecond);
				}
			}
		}

		static readonly Lazy<TestApp> _Started = new Lazy<TestApp>(New);

		/// <summary>The app the tests share, started once with its session database (one per second can be made).</summary>
		public static TestApp Started()
		{
			return _Started.Value;
		}
	}

	/// <summary>Counts its Init calls in the app domain, so a second copy of this assembly counts too.</summary>
	public class CountingPlugin : IPlugin
	{
		public const string Key = "CountingPlugin.Init";

		public void Init(ObjectName source)
		{
			object count = AppDomain.CurrentDomain.GetData(Key);
			AppDomain.CurrentDomain.SetData(Key, (count == null ? 0 : (int)count) + 1);
		}
	}

	public class SpineTests
	{
		[Fact]
		public void SessionDatabaseIsCreatedFromTheTemplate()
		{
			TestApp app = TestApp.Started();

			Assert.True(app.Sdb.IsPresent);
			Assert.NotEqual(Path.GetDirectoryName(app.Sdb.FileNameInTemp), app.ExecutionDir);
			using (Db db = app.Sdb.OpenDb())
			{
				Assert.True(Sql.IsValidTable(db, "SdProdScanTbl"));
				Assert.True(Sql.IsValidTable(db, "SdRptTbl"));
			}
		}

		[Fact]
		public void PluginsOfEveryLevelAreLoadedAndInitialized()
		{
			TestApp app = TestApp.Started();
			string plugin = typeof(CountingPlugin).Assembly.Location;
			File.WriteAllText(Path.Combine(app.ExecutionDir, "plugins.xml"),
				"<Root><Plugins><Plugin>" + plugin + "</Plugin></Plugins>" +
				"<Plugins><Plugin>" + plugin + "</Plugin></Plugins></Root>");
			AppDomain.CurrentDomain.SetData(CountingPlugin.Key, 0);

			new AppPlugins(app).Load(false);

			Assert.Equal(2, (int)AppDomain.CurrentDomain.GetData(CountingPlugin.Key));
		}

		[Fact]
		public void CommandLineParsesIntoOptions()
		{
			CmdLine cmdLine = new CmdLine(new[] { "AlvovioDiagUiNet2.exe", "-relaunch", "/tmp/PC01.sdb", "-s", "-Unknown", "x", "-lpa", "-iso", "de" });

			Assert.Equal("/tmp/PC01.sdb", cmdLine.GetCmdOption<string>(CmdLineOption.relaunch));
			Assert.True(cmdLine.IsCmdLineOption(CmdLineOption.s));
			Assert.True(cmdLine.IsCmdLineOption(CmdLineOption.LPA));
			Assert.Equal("de", cmdLine.GetCmdOption<string>(CmdLineOption.iso));
			Assert.False(cmdLine.IsCmdLineOption(CmdLineOption.spe));
			Assert.False(cmdLine.IsWizMode());
		}
	}
}
