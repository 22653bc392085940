using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Xunit;

namespace Alvovio.Diag.Tests
{
	/// <summary>The backup products' scans on the stand-in machine (stubs/registry, stubs/drive-c), as the program runs them:
	/// the plugin loader detects the products and records their scans from their product XML, the script engine runs the
	/// enabled ones.</summary>
	public class BackupScanTests
	{
		const string BeDir = @"C:\Program Files\Alvovio\Backup Exec\";

		static TestApp LoadProducts()
		{
			TestApp app = TestApp.New();
			TestScript.StandInDriveC();
			TestScript.LoadPlugins(app);
			return app;
		}

		/// <summary>Runs the product's support scan; its reports by name, each with its status and its tests (status, text id).</summary>
		static Dictionary<string, Tuple<SdRptTbl.StatusType, List<Tuple<SdRptTbl.StatusType, string>>>> RunSupportScan(TestApp app, string product)
		{
			using (Db db = app.Sdb.OpenDb())
			{
				SdProdScan.EnableProductScans(db, product, SdProdScanTbl.CategoryType.ForSupport);
			}
			ScriptEngine.Current.Start(false);
			using (Db db = app.Sdb.OpenDb())
			{
				return SdRpt.LookupList(db).Where(r => r.ShortName == product).ToDictionary(r => r.Source.Name.Split('.').Last(), r => Tuple.Create(r.Status,
					SdRow.LookupList(db, r.Source).Select(row => Tuple.Create(row.Status, Text(db, app, row))).ToList()));
			}
		}

		/// <summary>The text id of a one-column test, the title of a table.</summary>
		static string Text(Db db, TestApp app, SdRow row)
		{
			RptTestSingleCol single = SdVarClass.Lookup<RptTest>(db, row.VarClassRowId, app.ExecutionDir) as RptTestSingleCol;
			return single != null && single.Col1 != null ? single.Col1.Id : "table";
		}

		/// <summary>The contents of the file of that name the scan collected (text, or binary kept in the archive), null if none.</summary>
		static string Collected(Db db, string fileName)
		{
			Sql<FsFiles> sql = new Sql<FsFiles>(db);
			sql.AddField(FsFiles.UID);
			sql.Where.And(FsFiles.Filename_LTH, SqlWhere.Operator.Equal, fileName);
			foreach (System.Data.DataRow row in sql.ExecuteRows().Rows)
			{
				Os.FileInfo file = Os.FileInfo.Lookup(db, Convert.ToInt64(row[0]));
				if (file.AreContentsCollectedInDatabase) return TextFileCollector.GetFile(db, file.UID);
				if (file.AreContentsCollectedInArchive) return File.ReadAllText(file.NativePath.Replace(@"C:\", Environment.GetEnvironmentVariable("STUBS_DRIVE_C") + "/").Replace('\\', '/'));
			}
			return null;
		}

		static SdProd Product(TestApp app, string shortName)
		{
			using (Db db = app.Sdb.OpenDb())
			{
				return SdProd.LookupList(db).Single(p => p.ShortName == shortName);
			}
		}

		/// <summary>The backup database (SQL Server) cannot be reached here: each database command logs its failure and the scan
		/// goes on to its reports; the install requirements read the stand-in's browser version.</summary>
		[Fact]
		public void MediaServerSupportScanReportsAndLogsTheUnreachableBackupDatabase()
		{
			TestApp app = LoadProducts();
			Assert.Equal(new object[] { SdProdTbl.ProductStatus.Installed, "13.0.5204.0" }, new object[] { Product(app, "BE_MS").Status, Product(app, "BE_MS").Version });

			var reports = RunSupportScan(app, "BE_MS");

			Assert.Equal(new[] { "BEMS_ReportInstallReq", "BE_MS_SEPExceptions" }, reports.Keys.OrderBy(k => k, StringComparer.Ordinal));
			// Each requirement is checked against what the machine gave (Mono gives no free space of the system drive nor CPU speed:
			// unknown); the report takes the worst of them. No backup-to-disk folder to check for exclusions; the deduplication
			// folder of the installed deduplication feature is checked and the endpoint client does not exclude it.
			var requirements = reports["BEMS_ReportInstallReq"];
			Assert.All(new[] { "DiskSpace", "CpuSpeed", "Ram", "Resolution", "DotNet", "IEVersion", "TermServ" },
				check => Assert.Contains(requirements.Item2, t => t.Item2.Contains("BEMS_SysReq_" + check)));
			Assert.Equal(requirements.Item2.Max(t => t.Item1), requirements.Item1);
			Assert.Equal(SdRptTbl.StatusType.Warning, reports["BE_MS_SEPExceptions"].Item1);
			Assert.Contains(reports["BE_MS_SEPExceptions"].Item2, t => t.Item1 == SdRptTbl.StatusType.Warning && t.Item2.Contains("BackupExecDeduplicationStorageFolder"));
			using (Db db = app.Sdb.OpenDb())
			{
				Assert.Equal(BeDir + "Logs", FsRegMap.GetPath(db, "BE.Folder.Debug"));
				Assert.Equal(SdCmdTbl.Status.Success, TestScript.CmdStatus(db, "Alvovio.Diag.Products.BEDB.ScBEDB.BE_MS_BEDB"));
				Assert.Equal(new[] { "Sc_BEDbBtoD", "Sc_BEDbDataPartition", "Sc_BEDbTapeChanger", "Sc_BEDbVersion" }, SdCmdLog.LookupList(db)
					.Where(l => l.EntryType == SdCmdLogTbl.EntryType.CommandFailed && l.Entry.Contains("DbException")).Select(l => l.Source.Name.Split('.').Last()).OrderBy(n => n));
			}
		}

		[Fact]
		public void RemoteAgentSupportScanReportsItsInstallRequirementsAndCollectsTheProductSettings()
		{
			TestApp app = LoadProducts();
			Assert.Equal("13.0.5204.0", Product(app, "BE_RA").Version);

			var reports = RunSupportScan(app, "BE_RA");

			Assert.Equal("BERA_ReportInstallReq", reports.Keys.Single());
			// The agent's requirements are the server's but for the browser.
			Assert.Contains(reports["BERA_ReportInstallReq"].Item2, t => t.Item2.Contains("BERA_SysReq_Ram"));
			Assert.DoesNotContain(reports["BERA_ReportInstallReq"].Item2, t => t.Item2.Contains("IEVersion"));
			using (Db db = app.Sdb.OpenDb())
			{
				Assert.Equal("1", StRegValue.LookupByPath(db, @"HKLM\SOFTWARE\Alvovio\Backup Exec for Windows\adamm", "DioLogAll", SystemView.AllUsers).Value);
			}
		}

		/// <summary>Mono lists no VSS providers (no vssadmin), so the provider the recovery product checks for is missing.</summary>
		[Theory]
		[InlineData("SSR", "11.0.4.49000", "SSR_ReportInstallReq,SSR_VSSProviderInst")]
		[InlineData("BESR", "10.0.4.41000", "BESR_VSSProviderInst")]
		public void RecoveryProductSupportScanChecksItsVssProvider(string product, string version, string names)
		{
			TestApp app = LoadProducts();
			Assert.Equal(new object[] { SdProdTbl.ProductStatus.Present, version }, new object[] { Product(app, product).Status, Product(app, product).Version });

			var reports = RunSupportScan(app, product);

			Assert.Equal(names, string.Join(",", reports.Keys.OrderBy(k => k, StringComparer.Ordinal)));
			Assert.Equal(SdRptTbl.StatusType.Warning, reports[product + "_VSSProviderInst"].Item1);
			Assert.Contains(reports[product + "_VSSProviderInst"].Item2, t => t.Item1 == SdRptTbl.StatusType.Warning && t.Item2 == "MsftOs_RBP_VSSProviderInstall_Error_LT");
			using (Db db = app.Sdb.OpenDb())
			{
				// The summary page the product wrote when it found itself: a WPF flow document.
				Sql<SdFlowDocTbl> sql = new Sql<SdFlowDocTbl>(db);
				sql.AddField(SdFlowDocTbl.Xaml);
				sql.Where.And(SdFlowDocTbl.Name, SqlWhere.Operator.Equal, product + "Summary");
				Assert.Equal("{http://schemas.microsoft.com/winfx/2006/xaml/presentation}FlowDocument",
					System.Xml.Linq.XDocument.Parse(sql.ExecuteScalar<string>()).Root.Name.ToString());
			}
		}

		static readonly string[] Options = { "BEDIAG_Collection", "DebugLogs", "JobLogs", "IDR_Files", "BECrashDumps", "EnumB2D", "EnumDeDupFolder", "DeduplicationLogs" };

		/// <summary>The rows the gather-logs dialog writes for its options: the ticked ones run and collect their files.</summary>
		[Fact]
		public void TickedGatherLogsOptionsCollectTheirFiles()
		{
			TestApp app = LoadProducts();
			using (Db db = app.Sdb.OpenDb())
			{
				foreach (string name in Options)
				{
					new ScriptFile("AlvovioDiagProducts.dll", "Alvovio.Diag.Products.Scripts." + name + ".xaml", -1, name, 0, name != "JobLogs").Write(db);
				}
				new ScriptFile("AlvovioDiag.dll", "Alvovio.Diag.Products.Scripts.CrashDumps.xaml", -1, "CrashDumps", 0, true).Write(db);
			}

			ScriptEngine.Current.Start(false);

			using (Db db = app.Sdb.OpenDb())
			{
				Assert.Equal("[3412] 12/13/26 09:00:01 Job engine started", Collected(db, "PC01-jobengine00.log").Split('\r')[0]);
				Assert.StartsWith("[2210] 12/13/26 09:00:05 spoold:", Collected(db, "pdde-spoold00.log"));
				Assert.Null(Collected(db, "BEX_PC01_00001.xml"));
				Assert.Equal(new[] { "[IDR]", "MDMP", "MDMP" }, new[] { "PC01.dr", "jobengine-20261212-1015.dmp", "121226-01.dmp" }.Select(f => Collected(db, f).Split('\r')[0]));
				Assert.True(Os.FileInfo.LookupByPath(db, @"C:\BackupExecDeduplicationStorageFolder\etc\puredisk\spa.cfg", SystemView.Native).IsPresent());
				List<string> ran = Sql.ExecuteRows(db, "SELECT Source_LTH FROM SdCmdTbl").Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString().Split('.').Last()).ToList();
				Assert.Equal(Options.Where(o => o != "JobLogs").Concat(new[] { "CrashDumps" }), Options.Concat(new[] { "CrashDumps" }).Where(ran.Contains));
			}
		}
	}
}
