using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Products;
using Alvovio.Diag.Tables;
using Xunit;

namespace Alvovio.Diag.Tests
{
	public class OsScanTests
	{
		/// <summary>The health and pre-install scans of the operating system, as MsftOs.InitProduct records them from MsftOs.xml, run by the
		/// script engine on the stand-in machine (UAC on, forceguest 0, .NET 4.0, IE 11, small servicing log and hosts file): one report per
		/// check of their scripts, none of the scans not enabled.</summary>
		[Fact]
		public void HealthAndPreInstallScansOfTheOsLeaveOneReportPerCheck()
		{
			TestApp app = TestApp.New();
			new TestAppUi();
			TestScript.StandInDriveC();
			// The scripts name their DLL relative to the program's folder.
			File.Copy(typeof(App).Assembly.Location, Path.Combine(app.ExecutionDir, "AlvovioDiag.dll"));
			new BeforeProductPlugins().Init(null);
			new MsftOs().Init(null);
			using (Db db = app.Sdb.OpenDb())
			{
				Assert.Contains("fd:TextBlockVarClass", Tables.FlowDoc.Lookup(db, "OsSummary").Xaml);
				SdProdScan.EnableProductScans(db, "MsftOs", SdProdScanTbl.CategoryType.ProductHealth);
				SdProdScan.EnableProductScans(db, "MsftOs", SdProdScanTbl.CategoryType.PreProductInstall);
			}

			ScriptEngine.Current.Start(false);

			using (Db db = app.Sdb.OpenDb())
			{
				Dictionary<string, SdRpt> reports = SdRpt.LookupList(db).ToDictionary(r => r.Source.Name.Replace("Alvovio.Diag.Products.", ""));
				Assert.Equal(new[] { "RPI_LocalAdminRights.MsftOs", "RPI_LocalUsersNetworkAccess.MsftOs", "RPI_UACStatus.MsftOs", "RptFileSize.MsftOsFileSize",
					"RptGenericServices.MsftOs.MsftOsUpdateServices", "RptServices.MsftOsServices", "RptSystemRequirements.MsftOsSysReq" },
					reports.Keys.OrderBy(k => k, StringComparer.Ordinal));
				Assert.All(reports.Values, r => Assert.Equal("MsftOs", r.ShortName));
				Assert.Equal(SdRptTbl.StatusType.Warning, reports["RPI_UACStatus.MsftOs"].Status);
				Assert.Equal(SdRptTbl.StatusType.OK, reports["RPI_LocalUsersNetworkAccess.MsftOs"].Status);
				Assert.Equal(SdRptTbl.StatusType.OK, reports["RptFileSize.MsftOsFileSize"].Status);
				Assert.Equal(new[] { SdRptTbl.StatusType.OK, SdRptTbl.StatusType.OK }, SdRow.LookupList(db, reports["RptFileSize.MsftOsFileSize"].Source).Select(r => r.Status).ToArray());
				string[] requirementsMet = SdRow.LookupList(db, reports["RptSystemRequirements.MsftOsSysReq"].Source).Where(r => r.Status == SdRptTbl.StatusType.OK)
					.Select(r => SdVarClass.Lookup<RptTestSingleCol>(db, r.VarClassRowId, app.ExecutionDir).Col1.Id).ToArray();
				Assert.All(new[] { "Ram", "DotNet", "IEVersion" }, check => Assert.Contains(requirementsMet, id => id.Contains("SysReq_" + check + "_")));
				Assert.Equal(0L, Sql.ExecuteScalar<long>(db, "SELECT COUNT(*) FROM SdCmdTbl WHERE Source_LTH LIKE '%.RBP_%'"));
			}
		}
	}
}
