/*
 * Keeps the filter items shown in one checkbox list. It records on load whether every item was
 * already selected, and can set or clear the selection of all items at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Alvovio.Diag.Framework.Language;

namespace Alvovio.Diag.Ui.Net2 {
	[Localize]
	class SMRUiFilterListViewModel : UserControlViewModel<SMRUiFilterList> {

		#region Public Members
		[Localize]
		public List<SmrItemFilter> List { get; set; }

		public bool IsAllChecked { get; set; }

		#endregion
		#region constructors
		public SMRUiFilterListViewModel( SMRUiFilterList SMRUiFilterList )
			: base( SMRUiFilterList ) {
		}

		#endregion
		#region Commands

		public void SetList( List<SmrItemFilter> list )
		{
			List = list;
			// List must be assigned first because AreAllChecked reads it. IsAllChecked is only
			// computed here, so SetCheck does not change it.
			IsAllChecked = AreAllChecked();
		}

		internal void SetCheck( bool isChecked )
		{
			foreach( SmrItemFilter item in List )
			{
				item.IsSelected = isChecked;
			}
		}

		private bool AreAllChecked()
		{
			// The query counts the unselected items, so an empty list gives zero and counts as all
			// checked.
			return ( from item in List where item.IsSelected == false select item ).Count() == 0;
		}

		#endregion

	};
}
