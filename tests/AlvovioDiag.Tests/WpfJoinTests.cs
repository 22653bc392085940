using System;
using System.IO;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Grid;
using Alvovio.Diag.Tables;
using Xunit;

namespace Alvovio.Diag.Tests
{
	/// <summary>What the WPF front end reads from the core: the report grid's status icons and the home page's status counts.</summary>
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
	}
}
