/*
 * Backs the SMRUiFilter dialog over a caller's SmrItemFilters object. The all, between and score
 * properties read and write straight through to it, so edits in the dialog change the caller's
 * filters directly. The constructor copies the program-type and result filters into two lists and
 * hands each list to a checklist control inside the dialog. IsScoreVisible carries the caller's
 * choice of whether the score range applies.
 */
using System.Collections.Generic;
using static Alvovio.Diag.Ui.ViewModel;

namespace Alvovio.Diag.Ui.Net3
{
    class SMRUiFilterViewModel : WindowViewModel<SMRUiFilter>
    {
        public List<SmrItemFilter> ResultsList { get; set; }
        public bool IsScoreVisible { get; set; }

        private SmrItemFilters _SmrItemFilters;
        private List<SmrItemFilter> _TypeList;
             
        public bool IsAllChecked { get { return _SmrItemFilters.IsAllChecked; } set { _SmrItemFilters.IsAllChecked = value; } }
        public bool IsBetweenChecked { get { return _SmrItemFilters.IsBetweenChecked; } set { _SmrItemFilters.IsBetweenChecked = value; } }
        public int ScoreMin { get { return _SmrItemFilters.ScoreMin; } set { _SmrItemFilters.ScoreMin = value; } }
        public int ScoreMax { get { return _SmrItemFilters.ScoreMax; } set { _SmrItemFilters.ScoreMax = value; } }

        public List<SmrItemFilter> TypeList
        {
            get
            {
                return _TypeList;
            }
            set
            {
                _TypeList = value;
            }
        }

        internal SMRUiFilterViewModel(SmrItemFilters smrItemFilters, bool isScoreVisible)
        {
            _SmrItemFilters = smrItemFilters;
            IsScoreVisible = isScoreVisible;

            // Both builders reach the dialog's controls through Control, so the window must
            // already exist when this constructor body runs. The lists hold the same filter
            // objects, so ticking an entry changes smrItemFilters itself.
            CreateTypeList(smrItemFilters);
            CreateResultsList(smrItemFilters);
        }

        private void CreateTypeList(SmrItemFilters smrItemFilters)
        {
            TypeList = new List<SmrItemFilter>();

            // Each ProgramFilterList entry is taken as an SmrProgramTypeFilter and stored under
            // its SmrItemFilter type.
            foreach (SmrProgramTypeFilter smrProgramTypeFilter in smrItemFilters.ProgramFilterList)
            {
                TypeList.Add(smrProgramTypeFilter);
            }

            ((Control as SMRUiFilter).DisplayTypeList.DataContext as SMRUiFilterListViewModel).SetList(TypeList);
        }

        private void CreateResultsList(SmrItemFilters smrItemFilters)
        {
            ResultsList = new List<SmrItemFilter>();

            foreach (SmrResultFilter smrResultFilter in smrItemFilters.ResultFilterList)
            {
                ResultsList.Add(smrResultFilter);
            }

            ((Control as SMRUiFilter).StatusTypeList.DataContext as SMRUiFilterListViewModel).SetList(ResultsList);
        }
    }
}
