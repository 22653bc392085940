using System;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Xunit;

namespace Alvovio.Diag.Tests
{
	public class FileAndRegistryCollectorTests
	{
		const string Smc = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\SMC";
		const string WinNt = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";
		const string SqlLog = @"C:\Program Files\Microsoft SQL Server\MSSQL10_50.MSSQLSERVER\MSSQL\Log\";

		// ScRegValue splits a value path after its last backslash or '/', as Windows' Path does (Mono's Path splits only at '/').
		[Fact]
		public void RegistryCollectorsStoreAKeyTreeAndValuesThatReadBack()
		{
			TestApp app = TestApp.New();
			TestScript.Run(@"<Script.Collectors>
				<os:ScRegKeys Name='Smc'><os:ScRegKey Key='" + Smc + @"' Collect='SubKeys' /></os:ScRegKeys>
				<os:ScRegValues Name='Os'><os:ScRegValue Value='" + WinNt + @"/ProductName' /></os:ScRegValues>
				</Script.Collectors>");

			using (Db db = app.Sdb.OpenDb())
			{
				Assert.Equal("14.3.558.0000", StRegValue.LookupByPath(db, Smc, "ProductVersion").Value);
				Assert.Equal("sepe", StRegValue.LookupByPath(db, Smc + @"\Common", "ProductType").Value);
				Assert.Equal("Windows 10 Pro", StRegValue.LookupByPath(db, WinNt, "ProductName").Value);
				Assert.Null(StRegValue.LookupByPath(db, WinNt, "CurrentBuild"));
				Assert.Equal(SdCmdTbl.Status.Ok, TestScript.CmdStatus(db, "Alvovio.Diag.Os.ScRegValues"));
			}
		}

		[Theory]
		[InlineData("ErrorNotPresent", SdCmdTbl.Status.NotFound, true)]
		[InlineData("Silent", SdCmdTbl.Status.Ok, false)]
		public void AMissingRegistryValueFailsTheCommandAndSkipsTheReportersUnlessSilent(string autoError, SdCmdTbl.Status status, bool skipped)
		{
			TestApp app = TestApp.New();
			TestScript.Run(@"<Script.Collectors><os:ScRegValues>
				<os:ScRegValue Value='" + WinNt + @"/NoSuchValue' AutoError='" + autoError + @"' />
				</os:ScRegValues></Script.Collectors>
				<Script.Reporters><p:RPI_LocalAdminRights /></Script.Reporters>");

			using (Db db = app.Sdb.OpenDb())
			{
				Assert.False(StRegValue.LookupByPath(db, WinNt, "NoSuchValue").Exists);
				Assert.Equal(status, TestScript.CmdStatus(db, "Alvovio.Diag.Os.ScRegValues"));
				Assert.Equal(skipped, SdRpt.LookupList(db).Single().Status == SdRptTbl.StatusType.Skipped);
			}
		}

		// A script's report tests a collected value against its conditions in turn: GreaterThan holds when the value is greater
		// than the condition's, LessThan when it is less; the first that holds gives the report its status.
		[Fact]
		public void ReportTestsARegistryValueAgainstItsConditions()
		{
			TestApp app = TestApp.New();
			TestScript.Run(@"<Script.Collectors><os:ScRegValues><os:ScRegValue Name='Spa' Value='HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\SMSMSE\6.5\Server\AntiSpam/SPAEnabled' /></os:ScRegValues></Script.Collectors>
				<Script.Reporters><Report RptSource='Tests.SpaEnabled'><Report.TestList><RegValue ForName='Spa'>
				<IfMatchValue Condition='LessThan' Value='0' Status='Fail' /><IfMatchValue Condition='GreaterThan' Value='0' Status='Pass' />
				</RegValue></Report.TestList></Report></Script.Reporters>");

			using (Db db = app.Sdb.OpenDb())
			{
				Assert.Equal(SdRptTbl.StatusType.Pass, SdRpt.LookupList(db).Single().Status);
			}
		}

		[Fact]
		public void TextFileFromARegistryPathIsCollectedWithItsFilesAndFolder()
		{
			TestApp app = TestApp.New();
			string root = TestScript.DriveC(SqlLog + "ERRORLOG", "2026-12-13 Server started\r\n", SqlLog + "log_1.trc", "trace");
			// A big-endian UTF-16 log without a byte order mark, of 200 bytes or more: shorter Unicode is kept as binary.
			string oldLog = string.Concat(Enumerable.Repeat("2026-12-12 Server started\r\n", 4));
			System.IO.File.WriteAllBytes(root + "/" + SqlLog.Substring(3).Replace('\\', '/') + "ERRORLOG.1", System.Text.Encoding.BigEndianUnicode.GetBytes(oldLog));
			string logDir = "%" + @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft SQL Server\MSSQL10_50.MSSQLSERVER\CPE\ErrorDumpDir" + "%";
			Script script = TestScript.Run(@"<Script.Collectors>
				<os:ScTextFiles><os:ScTextFile File='" + logDir + @"\ERRORLOG' ExpandBy='RegExactValue' /><os:ScTextFile File='" + SqlLog + @"ERRORLOG.1' /></os:ScTextFiles>
				<os:ScFiles><os:ScFile File='" + SqlLog + @"log_1.trc' /><os:ScFile File='" + SqlLog + @"log_2.trc' AutoError='ErrorNotPresent' /></os:ScFiles>
				<os:ScDirs><os:ScDir Path='" + SqlLog + @"' Collect='DirOnly' /></os:ScDirs>
				</Script.Collectors>", "MsftSQL");

			using (Db db = app.Sdb.OpenDb())
			{
				long textId = ((ScTextFiles)script.Collectors[0]).Files[0].FileId;
				Assert.Equal("2026-12-13 Server started\r\n", TextFileCollector.GetFile(db, textId));
				Assert.Equal(oldLog, TextFileCollector.GetFile(db, ((ScTextFiles)script.Collectors[0]).Files[1].FileId));
				// The commands report their items: all text files were collected, and a missing file fails the file command.
				Assert.Equal(SdCmdTbl.Status.Ok, TestScript.CmdStatus(db, "Alvovio.Diag.Os.ScTextFiles"));
				Assert.Equal(SdCmdTbl.Status.InvalidParam, TestScript.CmdStatus(db, "Alvovio.Diag.Os.ScFiles"));
				FileInfo trace = FileInfo.LookupByPath(db, SqlLog + "log_1.trc", SystemView.Native);
				Assert.True(trace.IsPresent());
				Assert.Equal(5UL, (ulong)trace.Size);
				Assert.True(DirectoryInfo.LookupByPath(db, SqlLog, SystemView.Native).IsPresent());
			}
		}

		[Theory]
		[InlineData("2026-01-01", "2099-12-31", "warn,30", "grace,15", "Licensed", 30, 15)]
		[InlineData("2020-01-01", "2021-01-01", "warn", "", "Expired", -1, 0)]
		[InlineData("2020-01-01", "", "", "grace", "Not Licensed", 0, -1)]
		public void LicenceFileIsParsedIntoLicenceRows(string start, string end, string warn, string grace, string status, int warnPeriod, int gracePeriod)
		{
			TestApp app = TestApp.New();
			TestScript.DriveC(@"C:\ProgramData\Alvovio\Licenses\BE.slf", "<licenses><license><key><name>Backup Exec Server</name>" +
				"<version>20.0</version><start_date>" + start + "</start_date><end_date>" + end + "</end_date><count>2</count>" +
				"<warn_policy>" + warn + "</warn_policy><grace_policy>" + grace + "</grace_policy></key></license></licenses>");
			TestScript.Run(@"<Script.Collectors><os:ScLicenseFiles>
				<os:ScLicenseFile File='C:\ProgramData\Alvovio\Licenses\*.slf' />
				</os:ScLicenseFiles></Script.Collectors>", "BE_MEDIA_SERVER");

			using (Db db = app.Sdb.OpenDb())
			{
				License licence = License.LookupList(db).Single();
				Assert.Equal(new object[] { "Backup Exec Server", "20.0", 2, status, warnPeriod, gracePeriod, "BE_MEDIA_SERVER" },
					new object[] { licence.Name, licence.Version, licence.Count, licence.Status, licence.WarnPeriod, licence.GracePeriod, licence.Product });
			}
		}
	}
}
