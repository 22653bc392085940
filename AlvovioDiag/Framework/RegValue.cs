using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using System.Collections.Generic;
using System.Windows.Markup;

/// <summary>
/// Contains classes for working with CheckRegValue in the report
/// </summary>
namespace Alvovio.Diag.Framework
{
	/// <summary>
	/// This component checks the value of a registry key from SdCheckRegValue. 
	/// SdCheckRegValue contains the mapping uids and test name. 
	/// Once have the values, use the ExpressionList check for a condition
	/// </summary>
	[ContentProperty ("ExpressionList")]
	public class RegValue : Test, ITest
	{
		#region Public Properties
		/// <summary>
		/// Get or Sets How to expand the value. 
		/// </summary>
		/// <value>
		///	<para> <see cref="Tables.Expand.By.Resource"/>: Expand by telling where the area and localizezd resource is </para>
		///	<para> <see cref="Tables.Expand.By.Format"/>: Expand by format expansion e.g. %s and replace with args.</para>
		///	<para> <see cref="Tables.Expand.By.Internal"/>: Ignore any requests to excand and used as is.</para>
		/// </value>
		public Tables.Expand.By ExpandBy
		{
			get;
			set;
		}

		/// Get's or Sets Get's or Sets Value definition by product team for to check agaisnt an actual value.
		public string Value
		{
			get;
			set;
		}

		/// Get's or Sets Get's or Sets list of condition to check when user's value match a condition
		public List<IExpression> ExpressionList
		{
			get;
			set;
		}
		#endregion // Public Properties

		#region Construction
		/// Default Constructor
		public RegValue()
		{
			ExpressionList = new List<IExpression>();
		}
		#endregion // Construction

		/// Check value agaisnt condition. This check is done dynamically calling IExpression.Match(ITest,Report,T) where T is depends on type of value found.
		public void Run(Report report)
		{
			// Stored so base-class helpers such as FindReportableItem can reach the report's
			// script items.
			Report = report;

			ScriptItem scriptItemCandiate;
			// If ForName is not a loaded script item, the test silently adds no result.
			if (Report.ScriptItemList.TryGetValue(ForName, out scriptItemCandiate))
			{
				// Find an object by its name.
				ScRegValue scCheckRegValue = scriptItemCandiate as ScRegValue;

				// SdCheckRegValue always has a single uid. Let's use uid zero.
				if (scCheckRegValue.Uids.Count == 1)
				{
					StRegValue regValueResult = StRegValue.Lookup(report.Db, scCheckRegValue.Uids[0].uid);

					// After the value is retrieved from the database, we will
					// check if the value satisfies the condition.
					foreach (IExpression expression in ExpressionList)
					{
						bool match = false;
						// find a data type, which is encoded in REG_BINARY, REG_BINARY_NONE, REG_DWORD, REG_SZ, REG_EXPAND_SZ etc.
						if (StRegEnum.GetDataType(regValueResult.Type).Equals(typeof(string)))
						{
							match = expression.Match(this, report, regValueResult.ToString() );
						}
						else if (StRegEnum.IsNumeric(regValueResult.Type))
						{
							// Numeric values are widened through QwordValue so DWORD and QWORD use
							// the same ulong comparison.
							match = expression.Match(this, report, (ulong)regValueResult.QwordValue);
						}

						if (match)
						{
							// First matching expression wins, so later expressions are never
							// evaluated.
							break; // It matches, then stop moving foward.
						}
					}
				}
			}
		}
	}
}
