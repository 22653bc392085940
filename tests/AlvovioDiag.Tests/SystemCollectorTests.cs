using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Xunit;

namespace Alvovio.Diag.Tests
{
	public class SystemCollectorTests
	{
		[Fact]
		public void EventLogsAreStoredNewestEntriesFirstWithinTheLimits()
		{
			TestApp app = TestApp.New();
			string store = Path.Combine(app.ExecutionDir, "eventlog");
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + store);
			try
			{
				System.Diagnostics.EventLog.CreateEventSource("Service Control Manager", "System");
				foreach (string service in new[] { "Print Spooler", "Windows Update", "BITS" })
				{
					System.Diagnostics.EventLog.WriteEntry("Service Control Manager", "The " + service + " service entered the stopped state.", EventLogEntryType.Error, 7036);
				}
				Directory.CreateDirectory(Path.Combine(store, "Application"));
				File.WriteAllText(Path.Combine(store, "Application", "1.log"), "InstanceID: 1000\nEntryType: 1\nSource: Application Error\n" +
					"Category: 0\nTimeGenerated: 20200101120000000\nReplacementStrings: 1\nFaulting application update.exe\0");

				TestScript.Run("<Script.Collectors><os:ScEventLogsAll MaxEntries='2' MaxHours='24' /></Script.Collectors>");
			}
			finally
			{
				Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
			}

			using (Db db = app.Sdb.OpenDb())
			{
				var system = EventLogInfo.LookupAllEntriesInLog(db, "System").OrderBy(e => e.m_index).ToList();
				Assert.Equal(new[] { "The Windows Update service entered the stopped state.", "The BITS service entered the stopped state." },
					system.Select(e => e.m_message));
				Assert.All(system, e => Assert.Equal(new object[] { EventLogEntryType.Error, "Service Control Manager", 7036L },
					new object[] { e.m_event_type, e.m_source, e.m_event_id }));
				Assert.Empty(EventLogInfo.LookupAllEntriesInLog(db, "Application"));
			}
		}

		[Fact]
		public void RunningProcessesOfTheListAreRecordedWithTheirModules()
		{
			TestApp app = TestApp.New();
			using (System.Diagnostics.Process sleep = System.Diagnostics.Process.Start(new ProcessStartInfo("sleep", "30") { UseShellExecute = false }))
			{
				try
				{
					TestScript.Run("<Script.Collectors><os:ScProcessAll><os:ScProcessAll.ProcessList><os:ScProcess Name='sleep' /></os:ScProcessAll.ProcessList></os:ScProcessAll></Script.Collectors>");
				}
				finally
				{
					sleep.Kill();
				}

				using (Db db = app.Sdb.OpenDb())
				{
					Assert.Equal("sleep", Sql.ExecuteScalar<string>(db, "SELECT ProcessName_LTH FROM ProcessTbl WHERE ProcessID_LTH=" + sleep.Id));
					Assert.Equal(0L, Sql.ExecuteScalar<long>(db, "SELECT COUNT(*) FROM ProcessTbl WHERE ProcessName_LTH<>'sleep'"));
					Assert.Contains("sleep", Sql.ExecuteRows(db, "SELECT ModuleName_LTH FROM ProcessModuleTbl WHERE ProcessIDFK=" + sleep.Id)
						.Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()));
				}
			}
		}

		[Fact]
		public void NetworkStatisticsAndPingResultsAreStored()
		{
			TestApp app = TestApp.New();
			long segmentsBefore = IPGlobalProperties.GetIPGlobalProperties().GetTcpIPv4Statistics().SegmentsReceived;
			TestScript.Run("<Script.Collectors><os:ScNetStats /><os:ScPingStat /></Script.Collectors>");

			using (Db db = app.Sdb.OpenDb())
			{
				Assert.True(DbVarClass<SdTcpV4Statistics>.Lookup(db, app.ExecutionDir).SegmentsReceived >= segmentsBefore);
				Assert.Equal(IPGlobalProperties.GetIPGlobalProperties().GetIPv4GlobalStatistics().DefaultTtl,
					DbVarClass<SdIpV4GlobalStatistics>.Lookup(db, app.ExecutionDir).DefaultTtl);
				Assert.Equal(new[] { "www.yahoo.com", "liveupdate.alvovio.com" }, PingStat.LookupList(db).Select(p => p.Name));
				Assert.All(PingStat.LookupList(db), p => Assert.Contains(p.Status, new[] { "Success", "Failure" }));
			}
		}

		[Fact]
		public void BeforeProductPluginsWritesTheSystemInformationProductsRead()
		{
			TestApp app = TestApp.New();
			Environment.SetEnvironmentVariable("ALVDIAG_TEST_VAR", "scan");
			File.WriteAllText(Path.Combine(app.ExecutionDir, "plugins.xml"),
				"<AlvovioDiag><Plugins><Plugin>" + typeof(App).Assembly.Location + "</Plugin></Plugins></AlvovioDiag>");

			new AppPlugins(app).Load(false);

			using (Db db = app.Sdb.OpenDb())
			{
				SdSystem system = SdSystem.Lookup(db, app.ExecutionDir);
				Assert.Equal("Windows 10 Pro", system.ProductName);
				Assert.StartsWith("Windows ", system.Name);
				Assert.Equal("scan", OsVarTbl.Get<string>(db, OsVarTbl.VarType.Environment, "ALVDIAG_TEST_VAR"));
				Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
					OsVarTbl.Get<string>(db, OsVarTbl.VarType.Dir, "CommonApplicationData"));
				Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), WinFolder.Lookup(db).Desktop);
				Assert.Equal(SdProdTbl.ProductStatus.Installed, SdProd.GetStatus(db, "MsftOs"));
				Assert.Equal(0L, Sql.ExecuteScalar<long>(db, "SELECT COUNT(*) FROM SdCmdLogTbl WHERE EntryType_LTH='Error'"));
			}
		}
	}
}
