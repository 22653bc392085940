/*
 * Maps a report status to its title text: FindTitle scans TitleForRpt entries in list order and
 * returns the title of the first whose status matches.
 */
using Alvovio.Diag.Tables;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework
{
	
	public class TitleForRpt
	{

		#region Public Properties
		public string IsoTitle
		{
			get;
			set;
		}

		public SdRptTbl.StatusType Status
		{
			get;
			set;
		}
		#endregion //Public Properties

		public static string FindTitle(List<TitleForRpt> titleList, SdRptTbl.StatusType status)
		{
			foreach (TitleForRpt title in titleList)
			{
				if (title.Status == status)
				{
					return title.IsoTitle;
				}
			}
			// Reached when no entry matches, including an empty list, so callers get an empty
			// title rather than null.
			return "";
		}
	}
}
