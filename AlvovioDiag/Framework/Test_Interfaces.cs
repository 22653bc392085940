using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{

	public interface IExpression
	{
		bool Match<T>(ITest iTest, Report report, T value)
			where T : System.IComparable<T>;
	}

	public class Test
	{
		/// Item Name to run this test
		public string ForName
		{
			get;
			set;
		}
		
		public string TestGuid
		{
			get;
			set;
		}

		internal Report Report
		{
			get;
			set;
		}

		// Find an object which was being put as an item by the Load method
		internal ScriptItem FindReportableItem(string name)
		{
			ScriptItem scriptItem;
			if (Report.ScriptItemList.TryGetValue(name, out scriptItem))
			{
				return scriptItem;
			}
			return null;
		}

		#region ITest
		/// <summary>
		/// Falls back to ForName when no TestGuid is configured, so results are keyed by a
		/// non-empty identifier if ForName is set.
		/// </summary>
		public string GetGuidForTest()
		{
			if (!string.IsNullOrEmpty(this.TestGuid))
			{
				return this.TestGuid;
			}

			return this.ForName;
		}
		#endregion //ITest
	}

	public interface ITest
	{
		/// Run to perform a test and save into report
		void Run(Report report);

		/// Get a string that to display in the report main page
		string GetGuidForTest();
	}

	public class Information : IInformation
	{
		#region IInformation
		public string IsoTitle
		{
			get;
			set;
		}
		#endregion // IInformation

		public void Run(Report report)
		{
			// The title doubles as the result identifier, so two entries with the same IsoTitle
			// share an identifier; the status is always Info.
			report.AddTest(new RptTestSingleCol(IsoTitle, SdRptTbl.StatusType.Info, IsoTitle));
		}
	}

	public interface IInformation
	{
		void Run(Report report);
	}
}
