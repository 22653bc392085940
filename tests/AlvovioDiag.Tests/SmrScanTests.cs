using System;
using System.IO;
using System.Linq;
using System.Threading;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Ui.Net2;
using Xunit;
using FinalResultType = Alvovio.Diag.Ui.GlobalSmr.FinalResultType;

namespace Alvovio.Diag.Tests
{
	public class SmrScanTests
	{
		/// <summary>Load Point Analysis over the SMR engine's stand-in records the load points of the test machine (stubs/smr).</summary>
		[Fact]
		public void LoadPointScanRecordsTheTestMachinesLoadPoints()
		{
			TestApp app = TestApp.New();
			TestScript.StandInDriveC();
			Environment.SetEnvironmentVariable("STUBS_SMR", Path.Combine(Path.GetDirectoryName(typeof(SmrScanTests).Assembly.Location), "smr", "engine.txt"));
			SmrScanLPA scan = new SmrScanLPA();
			FinalResultType? result = null;
			ManualResetEvent done = new ManualResetEvent(false);
			scan.ScanComplete += (r, ex) => { result = r; done.Set(); };

			Assert.False(scan.CreateSmr());
			scan.StartScan();
			Assert.True(done.WaitOne(60000));

			Assert.Equal(FinalResultType.Completed, result);
			Assert.Equal(4, scan.SmrProgramList.Count);
			using (Db db = app.Sdb.OpenDb())
			{
				Assert.Equal(new[] { "SecurityHealthService.exe", "SecurityHealthSystray.exe", "update.txt.exe", "updsvc.exe" },
					SmrLpFile.LookupListSorted(db).Select(f => f.FileName).OrderBy(n => n));
				// The Run value the engine reported for Updater is among the load point's registry values.
				Assert.Contains(SmrLpRegValue.LookupList(db), v => StRegValue.Lookup(db, v.RegValueId).Name == "Updater");
			}
		}
	}
}
