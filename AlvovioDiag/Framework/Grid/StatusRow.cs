/*
 * A Row tagged with one status; without an argument the status is the enum's default value.
 */
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework.Grid
{
	public class StatusRow : Row
	{
		public SdRptTbl.StatusType Status
		{
			get;
			set;
		}

		public StatusRow()
		{
		}

		public StatusRow(SdRptTbl.StatusType status)
		{
			Status = status;
		}
	}
}
