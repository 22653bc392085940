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
	/// <summary>The scans for support of the data-loss-prevention and mail security products, each run by the script engine as the
	/// program runs it: its plugins detect the products of the stand-in machine (stubs/registry, stubs/drive-c), then the product's
	/// scan is enabled and run.</summary>
	public class DlpMailScanTests
	{
		/// <summary>processesCollected: the processes were collected earlier in the session (the operating system's scan collects
		/// them too; listing the modules of every process of a busy machine takes minutes), so the scan's ScProcessAll is a duplicate.</summary>
		static TestApp Scan(string product, bool processesCollected = false)
		{
			TestApp app = TestApp.New();
			TestScript.StandInDriveC();
			TestScript.LoadPlugins(app);

			using (Db db = app.Sdb.OpenDb())
			{
				if (processesCollected)
				{
					Sql<SdCmdTbl> sql = new Sql<SdCmdTbl>(db);
					sql.AddField(SdCmdTbl.Source_LTH, typeof(ScProcessAll).FullName);
					sql.AddField(SdCmdTbl.RunStatusI, (int)SdCmdTbl.Status.Success);
					sql.Insert();
				}
				SdProdScan.EnableProductScans(db, product, SdProdScanTbl.CategoryType.ForSupport);
			}
			ScriptEngine.Current.Start(false);
			return app;
		}

		static SdRpt Report(Db db, string reporter)
		{
			return SdRpt.LookupList(db).Single(r => r.Source.Name == "Alvovio.Diag.Products." + reporter);
		}

		static IEnumerable<T> Tests<T>(Db db, TestApp app, SdRpt rpt)
		{
			return SdRow.LookupList(db, rpt.Source).Select(r => SdVarClass.Lookup<RptTest>(db, r.VarClassRowId, app.ExecutionDir)).OfType<T>();
		}

		/// <summary>The one-column tests of a report: text and status.</summary>
		static Dictionary<string, SdRptTbl.StatusType> Rows(Db db, TestApp app, SdRpt rpt)
		{
			return Tests<RptTestSingleCol>(db, app, rpt).ToDictionary(t => t.Col1.Id, t => t.Status);
		}

		[Fact]
		public void DetectionServerScanChecksTheSystemAndCollectsTheServerLogs()
		{
			TestApp app = Scan("Detection");

			using (Db db = app.Sdb.OpenDb())
			{
				SdRpt rpt = Report(db, "RptInstallReqDetectionServer");
				// A workstation OS is not one the detection server supports.
				Assert.Equal(new object[] { "DetectionMinReqErr_LT", SdRptTbl.StatusType.Fail }, new object[] { rpt.Title, rpt.Status });
				Assert.Equal(SdRptTbl.StatusType.Fail, Rows(db, app, rpt).Single(t => t.Key.StartsWith("OS is ")).Value);
				Sql<FsFiles> logs = new Sql<FsFiles>(db);
				logs.AddField(FsFiles.Filename_LTH);
				logs.Where.And(FsFiles.Contents_LTH, SqlWhere.Operator.NotEqual, 0);
				Assert.Contains("FileReader0.log", logs.ExecuteRows().Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()));
			}
		}

		[Fact]
		public void EndpointAgentScanChecksTheDriversOfItsVersion()
		{
			TestApp app = Scan("EDPA", true);

			using (Db db = app.Sdb.OpenDb())
			{
				SdRpt rpt = Report(db, "RptEDPAStatus");
				Assert.Equal(new object[] { "EDPAStatusErr_LT", "EDPA" }, new object[] { rpt.Title, rpt.ShortName });
				RptTestMultipleCol drivers = Tests<RptTestMultipleCol>(db, app, rpt).Single();
				// Version 11.6.0.0 of edpa.exe names the drivers tdifd116 and, from 11.1 on, SFsCtrx116; none is installed here.
				Assert.Equal(new[] { "vfsmfd", "vrtam", "tdifd116", "SFsCtrx116" }, drivers.Rows.Select(r => r.Values[0].Id));
				Assert.All(drivers.Rows, r => Assert.Equal(SdRptTbl.StatusType.Broken, r.Status));
			}
		}

		[Fact]
		public void EnforceServerScanFindsTheCorruptedIncidentAndFailsCleanlyWithoutItsDatabase()
		{
			TestApp app = Scan("Enforce");

			using (Db db = app.Sdb.OpenDb())
			{
				SdRpt incidents = Report(db, "RptEnforceServerBadIncidents");
				Assert.Equal(new object[] { "EnforceSvrBadIncidents_LT", SdRptTbl.StatusType.Pass }, new object[] { incidents.Title, incidents.Status });
				Assert.Equal(SdRptTbl.StatusType.Na, Rows(db, app, Report(db, "RptInstallReqEnforceServer"))["Could not check Oracle DB permissions."]);
				// No Oracle client here: the permission dump reaches no database and writes no roles.
				Assert.Equal(SdCmdTbl.Status.ScError, TestScript.CmdStatus(db, "Alvovio.Diag.Products.ScPermissionDump"));
				Assert.False(Sql.IsValidTable(db, "DLPUserRoles"));
			}
		}

		[Fact]
		public void MailSecurityScanReportsFromItsRegistryAndAntiSpamSettings()
		{
			// On a machine east of UTC, the anti-spam update time read from the registry is still stored as UTC.
			string tz = Environment.GetEnvironmentVariable("TZ");
			Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
			TimeZoneInfo.ClearCachedData();
			TestApp app;
			try
			{
				app = Scan("SMSMSE");
			}
			finally
			{
				Environment.SetEnvironmentVariable("TZ", tz);
				TimeZoneInfo.ClearCachedData();
			}

			using (Db db = app.Sdb.OpenDb())
			{
				Assert.Equal(DateTime.FromFileTimeUtc(134414103000000000), SdProdSetting.Get<DateTime>(db, "SMSMSE.SPAM.UpdateDateTime"));
				Assert.Equal(new[] { "Enabled", "Started", "3", "26140512", "Enabled" }, new[] { "AutoProtectStatus", "AutoProtectState", "VDRevision", "VDCount", "SPAEnabled" }
					.Select(v => SdProdVar.Get<string>(db, v, "SMSMSE")));
				Assert.Equal(SdProdSettingTbl.State.Enabled, SdProdSetting.Get<SdProdSettingTbl.State>(db, "SMSMSE.SPAMEnabled"));
				Assert.Equal("SMSMSESep121AndLUOnValid_LT", Report(db, "ChkSep121").Title);
				Assert.Equal(new[] { "VSAPI scanning threads: 9", "Scanning processes: 5" },
					Rows(db, app, Report(db, "RptBestForScanning")).Keys.Where(k => k.StartsWith("VSAPI scanning") || k.StartsWith("Scanning")));
				// The licence check stays in force: the machine has no licence.
				SdRpt lic = Report(db, "ChkLic");
				Assert.Equal(new object[] { "SMSMSELicNotValid_LT", SdRptTbl.StatusType.Error }, new object[] { lic.Title, lic.Status });
			}
		}
	}
}
