/*
 * Backs a filter form with one shared SmrItemFilters object. The form has two checkbox lists:
 * program types and scan results. The constructor copies ProgramFilterList and ResultFilterList
 * into new lists. It hands each list to the child SMRUiFilterListViewModel found through the
 * DataContext of the matching list control. SaveTypeList and SaveResultsList later write the
 * selections back by position. The score and checkbox properties read and write the shared filters
 * object directly, so changes to them need no save step.
 */
using System.Collections.Generic;
using System.Windows;
using static Alvovio.Diag.Framework.Language;

namespace Alvovio.Diag.Ui.Net2 {
	[Localize]
	class SMRUiFilterViewModel : FormViewModel<SMRUiFilter> {

		#region Public Members

		/// <summary>
		/// The constructor stores this reference, and the score and checkbox properties below use
		/// it.
		/// </summary>
		private SmrItemFilters _SmrItemFilters;
		public SmrItemFilters SmrItemFilters {
			get {
				return _SmrItemFilters;
			}
		}
		public List<SmrItemFilter> ResultsList { get; set; }
		public bool IsScoreVisible { get; set; }

		public bool IsAllChecked {
			get { return _SmrItemFilters.IsAllChecked; }
			set { _SmrItemFilters.IsAllChecked = value; }
		}

		public bool IsBetweenChecked {
			get { return _SmrItemFilters.IsBetweenChecked; }
			set { _SmrItemFilters.IsBetweenChecked = value; }
		}

		public int ScoreMin {
			get { return _SmrItemFilters.ScoreMin; }
			set { _SmrItemFilters.ScoreMin = value; }
		}

		public int ScoreMax {
			get { return _SmrItemFilters.ScoreMax; }
			set { _SmrItemFilters.ScoreMax = value; }
		}

		private List<SmrItemFilter> _TypeList;
		public List<SmrItemFilter> TypeList {
			get { return _TypeList; }
			set { _TypeList = value; }
		}
		#endregion
		#region constructors
		internal SMRUiFilterViewModel( SmrItemFilters smrItemFilters, bool isScoreVisible ) {
			_SmrItemFilters = smrItemFilters;
			IsScoreVisible = isScoreVisible;
			// Both lists are built here. Each one is also pushed into its list control, so the
			// controls show these items from the moment the form is created.
			CreateTypeList( smrItemFilters );
			CreateResultsList( smrItemFilters );
		}

		#endregion

		private void CreateTypeList( SmrItemFilters smrItemFilters ) {
			TypeList = new List<SmrItemFilter>();
			foreach( SmrItemFilter item in smrItemFilters.ProgramFilterList ) {
				TypeList.Add( item );
			}
			( ( Control as SMRUiFilter ).DisplayTypeList.DataContext as SMRUiFilterListViewModel ).SetList( TypeList );
		}

		private void CreateResultsList( SmrItemFilters smrItemFilters ) {
			ResultsList = new List<SmrItemFilter>();
			foreach( SmrItemFilter item in smrItemFilters.ResultFilterList ) {
				ResultsList.Add( item );
			}
			( ( Control as SMRUiFilter ).StatusTypeList.DataContext as SMRUiFilterListViewModel ).SetList( ResultsList );
		}
		/// <summary>
		/// Copies selections by index, so TypeList must keep the same order and at least as many
		/// items as ProgramFilterList. A shorter list throws when the index runs past its end.
		/// </summary>
		internal void SaveTypeList() {
			int i = 0;
			foreach( SmrItemFilter item in _SmrItemFilters.ProgramFilterList )
			{
				item.IsSelected = TypeList[i++].IsSelected;
			}
		}

		internal void SaveResultsList() {
			int i = 0;
			foreach( SmrItemFilter item in _SmrItemFilters.ResultFilterList )
			{
				item.IsSelected = ResultsList[i++].IsSelected;
			}
		}

	};
}
