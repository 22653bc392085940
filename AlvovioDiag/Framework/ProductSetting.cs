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
	/// This component checks a product setting from SdProdSetting that user defines.
	/// </summary>
	[ContentProperty ("ExpressionList")]
	public class ProductSetting : Test, ITest
	{
		#region Public Properties
		/// Get's or Sets a list of condition to check
		public List<IfMatchSetting> ExpressionList
		{
			get;
			set;
		}

		/// Get's or Sets the product setting name to lookup and check against a condition below
		public string LookupName
		{
			get;
			set;
		}
		#endregion // Public Properties


		#region Construction
		/// Default Constructor
		public ProductSetting()
		{
			ExpressionList = new List<IfMatchSetting>();
		}
		#endregion // Construction

		public void Run(Report report)
		{
			// Stays ON only if the query throws before assignment; on DbException nothing is
			// evaluated.
			var state = SdProdSettingTbl.State.ON;
			var sql = new Sql<SdProdSettingTbl>(report.Db);


			sql.AddField(SdProdSettingTbl.StateI);
			sql.Where.And(SdProdSettingTbl.LookupName, SqlWhere.Operator.EQ, LookupName);
			
			try
			{
				// Retrieve a setting from database
				state = sql.ExecuteScalar<SdProdSettingTbl.State>();

				// Rules are tried in list order and the first match stops the loop, so earlier
				// rules take priority and at most one result is added.
				foreach(var condition in ExpressionList)
				{
					// Check match.
					if(condition.Match(this, report, state))
					{
						break;
					}
				}
			}
			catch ( DbException )
			{
				
			}
		}
	}
}
