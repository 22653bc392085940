using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using System.Collections.Generic;
using System.Windows.Markup;

/// <summary>
/// Contains classes for working with Report.
/// </summary>
namespace Alvovio.Diag.Framework
{
	/// <summary>
	/// Runs every configured test, then every information entry, and only afterwards picks the
	/// title that matches the overall status those entries produced.
	/// </summary>
	public class Report : Reporter
	{
		#region Public Properties
		/// Get's or Sets RptCategory
		public SdProdScanTbl.CategoryType RptCategory
		{
			get;
			set;
		}

		string _Title;

		#region Reporter Implementation
		// These are defined in our base class.
		/// Get's or Sets Category of Reporter
		public override SdProdScanTbl.CategoryType Category
		{
			get
			{
				return RptCategory;
			}
		}

		public override string Problem
		{
			get
			{
				return _Problem;
			}
		}

		public override List<RptKb> RptKbList
		{
			get
			{
				return KbList;
			}
		}

		public override string Overview
		{
			get
			{
				return OverviewRpt;
			}
		}

		/// Get's or Sets ShortName of Reporter
		public override string ShortName
		{
			get
			{
				return RptShortName;
			}
		}
	   
		public string RptShortName
		{
			get;
			set;
		}

		public override string Title
		{
			get
			{
				return _Title;
			}
		}

		/// Get's or Sets OverviewRpt of Reporter
		public string OverviewRpt
		{
			get;
			set;
		}

		// Eiter Add or Sets KbList to set the list of KnownIssues for this Reporter
		public List<RptKb> KbList
		{
			get;
			set;
		}
		
		#endregion // Reporter Imp

		/// Get's or Sets TestList defined by Product Team
		public List<ITest> TestList
		{
			get;
			set;
		}

		public List<TitleForRpt> TitleList
		{
			get;
			set;
		}
		
		public List<IInformation> InformationList
		{
			get;
			set;
		}
		#endregion // Public Properties

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public Report()
		{
			KbList = new List<RptKb>();
			TestList = new List<ITest>();	  
			TitleList = new List<TitleForRpt>();
			InformationList = new List<IInformation>();
		}
		#endregion //Constructors

		/// <summary>
		/// Order matters: the source and KB URLs are set before tests add results, and the title is
		/// chosen last so it reflects the final Status.
		/// </summary>
		public override SdCmdTbl.Status Run()
		{
			// Create a Source from the RptSource of this report.
			SetSource(new ObjectName(RptSource));

			// Create URL used by the web page to access KB.
			CreateKbUrls();

			foreach (ITest test in TestList)
			{
				test.Run(this);
			}

			foreach( IInformation info in InformationList)
			{
				info.Run(this);
			}
			// Status here is the accumulated report status after all tests; if no TitleForRpt
			// matches it, the title becomes an empty string.
			_Title = TitleForRpt.FindTitle(TitleList, Status);
			return SdCmdTbl.Status.Complete;
		}

		/// <summary>
		/// Gives the report a Pass title before Run, so a report that never runs still shows the
		/// Pass wording.
		/// </summary>
		public override void InitReport()
		{
			_Title = TitleForRpt.FindTitle(TitleList, SdRptTbl.StatusType.Pass);
			// Rpt.Write looks a missing title up in RptTitleList by the final status, so the
			// titles are listed there as well.
			foreach (TitleForRpt title in TitleList)
				RptTitleList.Add(new RptTitle(title.Status, title.IsoTitle));
		}

		/// <summary>
		/// Never reassigned in this class, so Problem always returns an empty string.
		/// </summary>
		private string _Problem = string.Empty;
	}
}
