using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Grid;
using Alvovio.Diag.Tables;
using Xunit;

namespace Alvovio.Diag.Tests
{
	/// <summary>What the WPF front end reads from the core: the report grid's status icons, the home page's status counts and the
	/// wizard's scans.</summary>
	public class WpfJoinTests
	{
		[Fact]
		public void EveryReportStatusHasItsGridIconWhicheverNameItIsGiven()
		{
			string dir = Path.GetDirectoryName(typeof(WpfJoinTests).Assembly.Location);
			while (!Directory.Exists(Path.Combine(dir, "SharedUi3")))
			{
				dir = Path.GetDirectoryName(dir);
			}
			string images = Path.Combine(dir, "SharedUi3", "Images");

			Assert.Equal("Ok16", new StatusCell(SdRptTbl.StatusType.Pass, StatusCell.SizeType.Sizteen).IconName);
			foreach (SdRptTbl.StatusType status in Enum.GetValues(typeof(SdRptTbl.StatusType)))
			{
				Assert.True(File.Exists(Path.Combine(images, new StatusCell(status).IconName + ".png")), status.ToString());
				Assert.True(File.Exists(Path.Combine(images, new StatusCell(status, StatusCell.SizeType.Sizteen).IconName + ".png")), status.ToString());
			}
		}

		[Fact]
		public void QuickScanStatusCountsTheReportsOfEachStatus()
		{
			TestApp app = TestApp.New();
			using (Db db = app.Sdb.OpenDb())
			{
				new SdRpt { Source = new ObjectName("A"), ShortName = "MsftOs", Status = SdRptTbl.StatusType.Error }.Write(db);
				new SdRpt { Source = new ObjectName("B"), ShortName = "MsftOs", Status = SdRptTbl.StatusType.Fail }.Write(db);
				new SdRpt { Source = new ObjectName("C"), ShortName = "MsftOs", Status = SdRptTbl.StatusType.Warning }.Write(db);

				// The query of WidgetQuickScanViewModel.SetScanStatusList.
				Func<SdRptTbl.StatusType, int> count = status => Sql.ExecuteScalar<int>(db, string.Format("select count(*) from StRpt where FRptStatusGuid = '{0}'", status.ToString()));
				Assert.Equal(new[] { 2, 1, 0 }, new[] { count(SdRptTbl.StatusType.Error), count(SdRptTbl.StatusType.Warning), count(SdRptTbl.StatusType.OK) });
			}
		}

		/// <summary>The wizard's Collect Data (SelectProductViewModel.EnableScans) enables the Application and Configuration scans of the
		/// ticked products. Each installed product records them from its product XML: together they hold the files of its scan for support
		/// that run after the reboot pass. With the client ticked, the script engine runs its three files.</summary>
		[Fact]
		public void WizardScansOfEachInstalledProductHoldItsSupportCollection()
		{
			TestApp app = TestApp.New();
			TestScript.StandInDriveC();
			TestScript.LoadPlugins(app);
			SdProdScanTbl.CategoryType[] wizard = { SdProdScanTbl.CategoryType.Application, SdProdScanTbl.CategoryType.Configuration };
			using (Db db = app.Sdb.OpenDb())
			{
				foreach (SdProdScanTbl.CategoryType category in wizard)
				{
					SdProdScan.EnableProductScans(db, "EPClient", category);
				}
			}

			ScriptEngine.Current.Start(false);

			using (Db db = app.Sdb.OpenDb())
			{
				Dictionary<long, ProductScan> scans = ProductScan.LookupList(db).ToDictionary(s => s.RowId);
				ILookup<long, SdProdScriptFile> files = SdProdScriptFile.LookupList(db).ToLookup(f => f.ProdRowIdFK);
				List<SdProd> installed = SdProd.LookupList(db).Where(p => p.Status == SdProdTbl.ProductStatus.Installed).ToList();
				Assert.Equal(14, installed.Count);
				foreach (SdProd product in installed)
				{
					Func<Func<SdProdScriptFile, bool>, string[]> names = which => files[product.RowId].Where(which).Select(f => f.ResourceName + f.Level).OrderBy(n => n).ToArray();
					Assert.Equal(names(f => scans[f.ProdScanRowId].Category == SdProdScanTbl.CategoryType.ForSupport && f.Level < 0),
						names(f => wizard.Contains(scans[f.ProdScanRowId].Category)));
				}
				// A command of each of the client's three files: the health check's and the logs' event logs, the communication's reporter.
				Assert.All(new[] { "Alvovio.Diag.Os.ScEventLog.EPClient_HealthCheck", "Alvovio.Diag.Os.ScEventLog.EPClient_Logs", "Alvovio.Diag.Products.RHC_ClientManagerComm" },
					source => Assert.Equal(SdCmdTbl.Status.Ok, TestScript.CmdStatus(db, source)));
			}
		}
	}
}
