using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win.SMR;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Xunit;

namespace Alvovio.Diag.Tests
{
	public class LoadPointAndOsCheckTests
	{
		const string Updater = @"C:\Users\Public\Updater\update.txt.exe";

		/// <summary>A reputation as the SMR engine scores it (none: no answer), the load point's total and verdict.</summary>
		[Theory]
		[InlineData(null, -255, SmrLpFileTbl.StatusType.Submit, SmrLpFileTbl.StatusSourceType.Calculated)]
		[InlineData(80, 250, SmrLpFileTbl.StatusType.Good, SmrLpFileTbl.StatusSourceType.Reputation)]
		[InlineData(-30, -550, SmrLpFileTbl.StatusType.Malware, SmrLpFileTbl.StatusSourceType.Reputation)]
		public void LoadPointsFromTheRegistryAreRecordedAndScored(int? reputation, int score, SmrLpFileTbl.StatusType status, SmrLpFileTbl.StatusSourceType source)
		{
			TestApp app = TestApp.New();
			TestScript.DriveC(Updater, "MZ");
			const string run = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
			new LpaRegistry().Collect(new List<SmrMessage> { new SmrMessage(SmrStatusCode.MISSING_HASH, "", run + @"\""Updater""", 0) });

			long fileId;
			using (Db db = app.Sdb.OpenDb())
			{
				// What the load-point scan records for a file its registry values name (SMRUiScanningLpVM.CollectFileHashes).
				FileInfoCollector collector = new FileInfoCollector(db);
				FileInfo file = FileInfo.Lookup(db, fileId = collector.CollectFileInfo(Updater, SystemView.Native));
				collector.CollectFileHash(file, FileInfoCollector.HashType.Md5);
				new SmrLpFile(file.UID, file.Name, Smr.ProgramType.Other).Write(db);
				if (reputation.HasValue)
				{
					// What SmrFileRep.WriteLpRep stores for the engine's answer.
					SmrLpFile.Update(db, fileId, new SmrRep(fileId, SmrFileRep.Reputation(reputation.Value), DateTime.Today, SmrFileRep.Prevelance(90)).Write(db));
				}
			}
			new Os.SmrLpTest().Test();

			using (Db db = app.Sdb.OpenDb())
			{
				IEnumerable<string> values = SmrLpRegValue.LookupList(db).Select(v => StRegValue.Lookup(db, v.RegValueId).Value);
				Assert.Contains(@"""C:\Users\Public\Updater\update.txt.exe"" /silent", values);
				Assert.Contains("explorer.exe", values);
				Assert.Contains(@"C:\Windows\system32\userinit.exe,", values);
				SmrLpFile lp = SmrLpFile.Lookup(db, fileId);
				Assert.Equal(new object[] { score, status, source }, new object[] { lp.Score, lp.Status, lp.StatusSource });
			}
		}

		/// <summary>The groups and VSS providers the collectors found on Windows, and what the OS checks report.</summary>
		[Theory]
		[InlineData(true, SdRptTbl.StatusType.Hidden, SdRptTbl.StatusType.Ok)]
		[InlineData(false, SdRptTbl.StatusType.Error, SdRptTbl.StatusType.Warning)]
		public void OsChecksReportFromTheCollectedRows(bool present, SdRptTbl.StatusType adminStatus, SdRptTbl.StatusType vssStatus)
		{
			TestApp app = TestApp.New();
			const string savProvider = "{5AAF7A96-5B18-4A38-A6A9-7E3A39A5E7E3}";
			using (Db db = app.Sdb.OpenDb())
			{
				new CurrentUserGroups(present ? "S-1-5-32-544" : "S-1-5-32-545", present ? @"BUILTIN\Administrators" : @"BUILTIN\Users").Write(db);
				new VSSProviders { Name = "Microsoft Software Shadow Copy provider 1.0", Id = "{b5946137-7b9f-4925-af80-51abd60b20d5}", ProviderType = "System", Version = "1.0.0.7" }.Write(db);
				if (present)
				{
					new VSSProviders { Name = "SAV VSS Provider", Id = savProvider.ToLower(), ProviderType = "Software", Version = "14.3" }.Write(db);
				}
			}
			TestScript.Run(@"<Script.Collectors><os:ScSdSystem /></Script.Collectors><Script.Reporters>
				<p:RPI_LocalAdminRights />
				<p:RBP_VSSProviderInst Name='SavVss' SetVSSProviderGUID='{}" + savProvider + @"' SetCategory='Security' />
				</Script.Reporters>");

			using (Db db = app.Sdb.OpenDb())
			{
				ICollection<SdRpt> reports = SdRpt.LookupList(db);
				Assert.Equal(adminStatus, reports.Single(r => r.Source.Name.Contains("RPI_LocalAdminRights")).Status);
				Assert.Equal(vssStatus, reports.Single(r => r.Source.Name.Contains("RBP_VSSProviderInst")).Status);
			}
		}
	}
}
