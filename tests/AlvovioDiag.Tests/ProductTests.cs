using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Products;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Ui;
using Xunit;

namespace Alvovio.Diag.Tests
{
	/// <summary>The UI singleton a front end makes before the plugins load (products hook its events).</summary>
	public class TestAppUi : AppUi
	{
		public TestAppUi() { Current = this; }
		public override void Navigate(string button_name, string subcommand = null) { }
		protected override void ShutdownApplication() { }
	}

	public class ProductTests
	{
		const string EpData = @"C:\ProgramData\Alvovio\Alvovio Endpoint Protection\14.3.558.0000.105\Data\";
		const string SqlRoot = @"C:\Program Files\Microsoft SQL Server\";

		[Fact]
		public void PluginLoaderDetectsTheProductsTheMachineHasAndMapsTheirFolders()
		{
			TestApp app = TestApp.New();
			TestScript.DriveC(EpData + @"Logs\SecLog.log", "", SqlRoot + @"MSSQL10_50.MSSQLSERVER\MSSQL\Log\ERRORLOG", "",
				SqlRoot + @"100\Tools\Binn\SQLCMD.EXE", "");

			TestScript.LoadPlugins(app);

			using (Db db = app.Sdb.OpenDb())
			{
				Dictionary<string, SdProd> products = SdProd.LookupList(db).GroupBy(p => p.ShortName).ToDictionary(g => g.Key, g => g.OrderByDescending(p => p.Status).First());
				Assert.Equal(new[] { "BESR", "BE_MS", "BE_RA", "Detection", "EDPA", "EPClient", "EPConsole", "Enforce", "MsftExchange", "MsftOs", "MsftSQL", "MsftSQLNC", "SMSMSE", "SSR", "SYVENOR" },
					products.Keys.OrderBy(k => k, StringComparer.Ordinal));
				Assert.Equal(new[] { "EPClient", "EPConsole", "MsftOs", "MsftSQL", "MsftSQLNC" },
					products.Values.Where(p => p.Status == SdProdTbl.ProductStatus.Installed).Select(p => p.ShortName).OrderBy(k => k, StringComparer.Ordinal));
				Assert.Equal("14.3.558.0000", products["EPClient"].Version);
				Assert.Equal("10.50.1600.1", products["MsftSQL"].Version);
				Assert.Equal("MSSQLSERVER", SdVarClass.Lookup<MsftSQLVC>(db, products["MsftSQL"].VarClassUID, app.ExecutionDir).InstanceName);
				Assert.Equal(EpData + "Logs", FsRegMap.GetPath(db, "EPClient.Folder.LogDir"));
				// The AV logs' folder (SAVLOGDIR), not the definitions folder mapped after it.
				Assert.Equal(EpData + @"Logs\AV", FsRegMap.GetPath(db, "EPClient.Folder.AVLogDir"));
				Assert.Equal(EpData + "Config", FsRegMap.GetPath(db, "EPClient.Folder.ConfigDir"));
				Assert.Equal(SqlRoot + @"MSSQL10_50.MSSQLSERVER\MSSQL\Log", FsRegMap.GetPath(db, "MsftSQL.Folder.ServerLogsDir.MSSQLSERVER"));
				Assert.Equal(SqlRoot + @"100\Tools", FsRegMap.GetPath(db, "MsftSQL.Folder.ClientToolsDir.MSSQLSERVER"));
				// The Setup key of the instance is found under its ID.
				Assert.Equal(SqlRoot + @"MSSQL10_50.MSSQLSERVER\MSSQL", FsRegMap.GetPath(db, "MsftSQL.Folder.ServerInstallDir.MSSQLSERVER"));
				Assert.Equal(0L, Sql.ExecuteScalar<long>(db, "SELECT COUNT(*) FROM SdCmdLogTbl WHERE EntryType_LTH='Error'"));
			}
		}

		/// <summary>The version the machine has of the client (none: not installed) and the scans its product XML gives it
		/// (categories: 1 ProductHealth, 2 PreProductInstall, 3 ForSupport, 4 Application, 5 Configuration, 9 DefinitionsMalware).</summary>
		[Theory]
		[InlineData("14.3.558.0000", "Application(4):Logs|Configuration(5):Communication,HealthCheck|Definitions(9):Definitions|ForSupport(3):Communication,EnableDebug,HealthCheck,Logs|HealthCheck(1):Communication,HealthCheck")]
		[InlineData("12.1.6867.6400", "Application(4):Logs|Configuration(5):Communication,HealthCheck|Definitions(9):Definitions_12_1|ForSupport(3):Communication,EnableDebug,HealthCheck,Logs|HealthCheck(1):Communication,HealthCheck")]
		[InlineData(null, "PreInstall(2):PreInstall")]
		public void InitProductRecordsTheScansOfItsProductXml(string version, string scans)
		{
			TestApp app = TestApp.New();
			new TestAppUi();
			const string smc = @"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC";
			try
			{
				using (WritableRegKey key = WritableRegKey.Open(smc, SystemView.Native, WritableRegKey.DesiredAccess.Full, true))
				{
					if (version == null) key.DeleteValue("ProductVersion"); else key.SetValue("ProductVersion", version);
				}
				new EPClient().Init(null);
			}
			finally
			{
				using (WritableRegKey key = WritableRegKey.Open(smc, SystemView.Native, WritableRegKey.DesiredAccess.Full, true))
				{
					key.SetValue("ProductVersion", "14.3.558.0000");
				}
			}

			using (Db db = app.Sdb.OpenDb())
			{
				ICollection<SdProdScriptFile> files = SdProdScriptFile.LookupList(db);
				Assert.Equal(scans, string.Join("|", ProductScan.LookupList(db).OrderBy(s => s.Title).Select(s => Short(s.Title) + "(" + (int)s.Category + "):" +
					string.Join(",", files.Where(f => f.ProdScanRowId == s.RowId).Select(f => Short(f.ResourceName)).OrderBy(n => n)))));
				Assert.All(files, f => Assert.Equal(new object[] { SdProd.Lookup(db, "EPClient").RowId, "EPClient", "AlvovioDiagProducts.dll", SdProdScanTbl.StatusType.ReadyToRun },
					new object[] { f.ProdRowIdFK, f.ForProduct, f.ResourceFile, f.Status }));
			}
		}

		static string Short(string name)
		{
			return name.Replace("Alvovio.Diag.Products.Scripts.EPClient_", "").Replace(".xaml", "").Replace("EPClient_Scan_", "").Replace("_LT", "");
		}

		[Fact]
		public void ClientLogsAreParsedIntoLogEntries()
		{
			TestApp app = TestApp.New();
			string syslog = SyLogFile(0, "65", "0", "8", "1", "Security Engine", "The client security engine has started.");
			// A raw packet from 10.0.0.2 port 80 to 10.0.0.1 port 50000: event, remote and local address (low byte first), remote and
			// local port, size, direction, blocked, alert, user, unused, data.
			string rawlog = SyLogFile(3, "1", "200000A", "100000A", "50", "C350", "4", "1", "0", "0", "PC02", "", "GET ");
			TestScript.DriveC(EpData + @"Logs\AV\12132026.Log",
				"380B0D0F1E00,5,1,2,PC01,Support,EICAR Test String,\"C:\\Users\\Support\\Downloads\\eicar.com\",4,4,5,256,0,\"Real Time Scan\",0\r\n" +
				"380B0D0F1E00,200,1,2,PC01,Support,,,4,4,5,256,0,\"Real Time Scan\",0\r\n",
				EpData + @"Logs\syslog.log", syslog, EpData + @"Logs\rawlog.log", rawlog);
			TestScript.Run(@"<Script.Collectors>
				<pp:ScParseAVLogs><os:ScTextFile File='" + EpData + @"Logs\AV\*.log' /></pp:ScParseAVLogs>
				<pp:ScParseSyLogs><os:ScTextFile File='" + EpData + @"Logs\sys*.log' /><os:ScTextFile File='" + EpData + @"Logs\raw*.log' /></pp:ScParseSyLogs>
				</Script.Collectors>", "EPClient");

			using (Db db = app.Sdb.OpenDb())
			{
				LogEntry av = LogEntry.LookupList(db, "EPClient_AVLogs_LT").Single(e => e.Fields.Contains("EICAR"));
				Assert.Equal(new DateTime(2026, 12, 13, 15, 30, 0), av.Timestamp);
				Assert.StartsWith("AVLog_Infection_LT,", av.Fields);
				Assert.Contains(@"EICAR Test String,C:\Users\Support\Downloads\eicar.com,", av.Fields);
				// An event id with no name is shown as its number.
				Assert.StartsWith("200,", LogEntry.LookupList(db, "EPClient_AVLogs_LT").Single(e => !e.Fields.Contains("EICAR")).Fields);
				LogEntry sys = LogEntry.LookupList(db, "EPClient_SystemLog_LT").Single();
				Assert.Equal(new DateTime(2026, 12, 13, 15, 30, 0, DateTimeKind.Utc), sys.Timestamp.ToUniversalTime());
				Assert.StartsWith("SyLog_System_SecurityEngineStarted_LT,0,SyLog_System_Info_LT,Security Engine,The client security engine has started.", sys.Fields);
				// The system log's column names are in the order of its fields: the source before the description.
				Assert.Contains("SyLog_Source_LTH,SyLog_Description_LTH", LogType.Lookup(db, "EPClient_SystemLog_LT").Columns);
				// The raw log's remote pair stands under its remote columns, the local pair under its local ones.
				Assert.Contains("SyLog_RemoteIP_LTH,SyLog_RemotePort_LTH,SyLog_LocalIP_LTH,SyLog_LocalPort_LTH", LogType.Lookup(db, "EPClient_RawLog_LT").Columns);
				Assert.Contains(",PC02,10.0.0.2,80,10.0.0.1,50000,", LogEntry.LookupList(db, "EPClient_RawLog_LT").Single().Fields);
			}
		}

		/// <summary>A Sylink log of one entry: a 72-byte header (type, unused, empty block size, count, first id), then the entry, each
		/// field a tab-separated hex number or text, the entry starting with its own length and time.</summary>
		static string SyLogFile(int type, params string[] fields)
		{
			string header = type + "\t0\t0\t1\t0\t";
			string entry = "\t" + new DateTime(2026, 12, 13, 15, 30, 0, DateTimeKind.Utc).ToFileTimeUtc().ToString("X") + "\t" + string.Join("\t", fields) + "\t\0";
			return header.PadRight(72) + (entry.Length + 4).ToString("X4") + entry;
		}
	}
}
