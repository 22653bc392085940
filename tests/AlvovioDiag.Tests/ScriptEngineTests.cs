using System;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Xunit;

namespace Alvovio.Diag.Tests
{
	public class ScriptEngineTests
	{
		/// <summary>Records a scan of one script file of the test assembly for the operating system product, as InitProduct does.</summary>
		static void RecordScan(TestApp app, int level, string resource, bool enabled)
		{
			using (Db db = app.Sdb.OpenDb())
			{
				SdProd prod = new SdProd { ShortName = "MsftOs", Name = "MsftOs_LT", Status = SdProdTbl.ProductStatus.Installed, Version = "10.1" };
				prod.Write(db);
				ProductScan scan = new ProductScan { Title = "Os", Category = SdProdScanTbl.CategoryType.Security, Status = SdProdScanTbl.StatusType.ReadyToRun };
				scan.ScriptFileList.Add(new ScriptFile(typeof(TestApp).Assembly.Location, "Alvovio.Diag.Tests.Scripts." + resource, level, "", 1));
				scan.Write(db, prod.RowId, prod.ShortName);
				if (enabled)
				{
					SdProdScan.EnableProductScans(db, prod.ShortName, SdProdScanTbl.CategoryType.Security);
				}
			}
		}

		[Fact]
		public void ScriptEngineRunsTheScriptFilesOfEnabledScansAndWritesTheirReports()
		{
			TestApp app = TestApp.New();
			RecordScan(app, -1, "LocalAdmin.xaml", true);

			ScriptEngine.Current.Start(false);

			using (Db db = app.Sdb.OpenDb())
			{
				SdRpt rpt = SdRpt.LookupList(db).Single();
				RptInfo info = SdVarClass.Lookup<RptInfo>(db, rpt.RptInfoRowId, app.ExecutionDir);
				SdRow row = SdRow.LookupList(db, rpt.Source).Single();
				RptTestSingleCol test = SdVarClass.Lookup<RptTestSingleCol>(db, row.VarClassRowId, app.ExecutionDir);

				SdRptTbl.StatusType expected = CurrentUserGroups.IsSIDPresent(db, "S-1-5-32-544") ? SdRptTbl.StatusType.Hidden : SdRptTbl.StatusType.Error;
				Assert.Equal(new object[] { "MsftOs", expected, expected }, new object[] { rpt.ShortName, rpt.Status, row.Status });
				Assert.Equal("MsftOs_RPI_LocalAdminRights_Overview_LT", info.Overview);
				Assert.Contains("MsftOs_RPI_LocalAdminRights_KBTitle_LT", info.RptKbList.Single().Title);
				Assert.StartsWith("MsftOs_RPI_LocalAdminRights_LocalAdminGroup_", test.Col1.Id);
				Assert.Equal(2L, Sql.ExecuteScalar<long>(db, "SELECT COUNT(*) FROM SdCmdTbl"));
				Assert.Equal(SdProdScanTbl.StatusType.Success, SdProdScriptFile.LookupList(db).Single().Status);
			}
		}

		/// <summary>Level above 0: reboot pass, below 0: the pass after it, 0: never; a scan not enabled or a script the DLL lacks writes no report.</summary>
		[Theory]
		[InlineData(2, true, "LocalAdmin.xaml", 1)]
		[InlineData(0, true, "LocalAdmin.xaml", 0)]
		[InlineData(-1, false, "LocalAdmin.xaml", 0)]
		[InlineData(-1, true, "Missing.xaml", 0)]
		public void ScriptEngineRunsOnlyTheFilesOfEnabledScansInEitherPass(int level, bool enabled, string resource, int reports)
		{
			TestApp app = TestApp.New();
			RecordScan(app, level, resource, enabled);

			ScriptEngine.Current.Start(false);

			using (Db db = app.Sdb.OpenDb())
			{
				Assert.Equal(reports, SdRpt.LookupList(db).Count);
			}
		}
	}
}
