using System;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Xunit;

namespace Alvovio.Diag.Tests
{
	public class ScriptEngineTests
	{
		[Fact]
		public void ScriptEngineRunsTheScriptFilesOfEnabledScansAndWritesTheirReports()
		{
			TestApp app = TestApp.New();
			using (Db db = app.Sdb.OpenDb())
			{
				SdProd prod = new SdProd { ShortName = "MsftOs", Name = "MsftOs_LT", Status = SdProdTbl.ProductStatus.Installed, Version = "10.1" };
				prod.Write(db);
				ProductScan scan = new ProductScan { Title = "Os", Category = SdProdScanTbl.CategoryType.Security, Status = SdProdScanTbl.StatusType.ReadyToRun };
				scan.ScriptFileList.Add(new ScriptFile(typeof(TestApp).Assembly.Location, "Alvovio.Diag.Tests.Scripts.LocalAdmin.xaml", -1, "", 1));
				scan.Write(db, prod.RowId, prod.ShortName);
				SdProdScan.EnableProductScans(db, prod.ShortName, SdProdScanTbl.CategoryType.Security);
			}

			ScriptEngine.Current.Start(false);

			using (Db db = app.Sdb.OpenDb())
			{
				SdRpt rpt = SdRpt.Lookup(db, new SqlWhere().And(SdRptTbl.ShortName, SqlWhere.Operator.Equal, "MsftOs"));
				RptInfo info = SdVarClass.Lookup<RptInfo>(db, rpt.RptInfoRowId, app.ExecutionDir);
				SdRow row = SdRow.LookupList(db, rpt.Source).Single();
				RptTestSingleCol test = SdVarClass.Lookup<RptTestSingleCol>(db, row.VarClassRowId, app.ExecutionDir);

				SdRptTbl.StatusType expected = CurrentUserGroups.IsSIDPresent(db, "S-1-5-32-544") ? SdRptTbl.StatusType.Hidden : SdRptTbl.StatusType.Error;
				Assert.Equal(expected, rpt.Status);
				Assert.Equal(expected, row.Status);
				Assert.Equal("MsftOs_RPI_LocalAdminRights_Overview_LT", info.Overview);
				Assert.Contains("MsftOs_RPI_LocalAdminRights_KBTitle_LT", info.RptKbList.Single().Title);
				Assert.StartsWith("MsftOs_RPI_LocalAdminRights_LocalAdminGroup_", test.Col1.Id);
				Assert.Equal(SdProdScanTbl.StatusType.Success, SdProdScriptFile.LookupList(db).Single().Status);
			}
		}
	}
}
