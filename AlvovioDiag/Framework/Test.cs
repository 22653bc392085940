using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using System.Windows.Markup;

/// <summary>
/// Contains classes for working with Report.
/// </summary>
namespace Alvovio.Diag.Framework
{
	/// <summary>
	/// Contains data to return specific text based on differnet Product Teams definition
	/// </summary>
	public class Status : IResult
	{
		#region Construction
		/// Default Constructor
		public Status()
		{
		}
		#endregion // Construction
	}

	public class Condition
	{
		/// Get's or Sets ForName
		public string ForName
		{
			get;
			set;
		}
	}

	public class MatchBase
	{
		/// Get's or Sets Get's or Sets TestName
		public string TestName
		{
			get;
			set;
		}



		/// Get's or Sets Get's or Sets TelemetryName
		public string TelemetryName
		{
			get;
			set;
		}


		/// Get's or Sets Get's or Sets Status
		public SdRptTbl.StatusType Status
		{
			get;
			set;
		}
	}

	/// IfMatchSetting checks if there's a match between defined by teams and the result.
	public class IfMatchSetting : MatchBase
	{
		/// ConditionType
		/// Equals - Checks match operation equals
		/// NotEquals - Check match operation not equals 
		public enum ConditionType
		{
			Equals,
			NotEquals,
		}
		#region Public Properties
		/// Get's or Sets get's or Sets Condition whether define by team is "Equals" or "NotEquals" 
		public ConditionType Condition
		{
			get;
			set;
		}

		/// Get's or Sets State is what return value is looking for.
		public SdProdSettingTbl.State State
		{
			get;
			set;
		}

		#endregion // Public Properties

		/// Default Conscructor
		public IfMatchSetting():
		base()
		{
			State = SdProdSettingTbl.State.ON;
		}


		/// Check match by comparing what define by Product team and the result.
		public bool Match(ITest iTest, Report report, SdProdSettingTbl.State state)
		{
			// A Condition value outside Equals and NotEquals leaves match false, so no result is
			// added.
			bool match = false;

			switch (Condition)
			{
				case ConditionType.Equals:
					match = state.Equals( this.State );
					break;
				case ConditionType.NotEquals:
					match = !state.Equals(this.State);   
					break;
			}

			if( match )
			{
				// The result title is looked up by this rule's Status, not the setting's state, so
				// each rule's status needs its own TitleForRpt entry.
				report.AddTest(new RptTestSingleCol(iTest.GetGuidForTest(), Status, TitleForRpt.FindTitle(report.TitleList, Status)));
			}


			// The ping runs whether or not the rule matched, for every rule reached, but is
			// skipped when the setting is OS_DISABLED or no TelemetryName is set.
			if( state != SdProdSettingTbl.State.OS_DISABLED && !string.IsNullOrEmpty( TelemetryName))
			{
				// Sends the expected State from this rule, not the state read from the database.
				TestStatus.SendPing(Status, report.ShortName, TelemetryName, State.ToString());
			}

			return match;
		}
	}

	public class IfMatchValue : MatchBase, IExpression
	   
	{
		/// IfType to check user's condition
		/// RegValue - Check Registry.
		public enum IfType
		{
			RegValue,
		}
		/// ConditionType 
		/// Equals - Value Checked Equals define value 
		/// NotEquals - Value Checked does not equals define value
		/// GreaterThan - Value Checked is Greater Than define value
		/// LessThan - Value Checked is Less Than define value
		public enum ConditionType
		{
			Equals,
			NotEquals,
			GreaterThan,
			LessThan,
		}


		#region Public Properties
		/// Get's or Sets Type of Condition.
		public IfType Type
		{
			get;
			set;
		}
		/// Get's or Sets Condition Check between result and product team's define 
		public ConditionType Condition
		{
			get;
			set;
		}
		/// Get's or Sets Value 
		public string Value
		{
			get;
			set;
		}

		/// Get's or Sets ExpandBy
		/// Resource - The result will display the resource defined in the xml
		/// Formated - The result will fill into value in the xml
		/// Internal - by pass expandion and take value as is.
		public Tables.Expand.By ExpandBy
		{
			get;
			set;
		}

		#endregion // Public Properties


		/// Default Constructor
		public IfMatchValue()
		{
			ExpandBy = Tables.Expand.By.Resource;
			Condition = ConditionType.Equals;
		}

		/// Check match by comparing what define by Product team and the result.
		/// return true when found
		/// Report when Report.AddTest is invoked to generate display result
		public bool Match<T>(ITest iTest, Report report, T userValue)
			where T : System.IComparable<T>
		{
			// Value is converted to the caller's type; if conversion fails, default(T) is compared
			// instead, for example 0 for ulong.
			T value = SdConvert.ChangeType<T>( Value, default(T));

			bool match = false;

			switch( Condition )
			{
			case ConditionType.Equals:
				match = value.Equals(userValue);
				break;
			case ConditionType.NotEquals:
				match = !value.Equals(userValue);
				break;
			case ConditionType.GreaterThan:
				// GreaterThan means the user value is greater than the configured Value, for
				// example Value "10" matches userValue 15.
				match = userValue.CompareTo(value) > 0;
				break;
			case ConditionType.LessThan:
				// LessThan likewise means the user value is less than the configured Value.
				match = userValue.CompareTo(value) < 0;
				break;
			}

			if( match )
			{
				report.AddTest(new RptTestSingleCol(iTest.GetGuidForTest(), Status, TitleForRpt.FindTitle(report.TitleList, Status)));
			}
			return match;
		}
	}
}
