/*
 * Holds one checklist of SmrItemFilter entries for SMRUiFilterList. SetList wraps the given
 * filters in a new observable collection and derives IsAllChecked from them, raising change
 * notices so the bound control refreshes. SetCheck applies one checked state to all entries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using static Alvovio.Diag.Ui.ViewModel;

namespace Alvovio.Diag.Ui.Net3
{
    class SMRUiFilterListViewModel : UserControlViewModel<SMRUiFilterList>
    {
        public ObservableCollection<SmrItemFilter> List { get; set; }
        public bool IsAllChecked { get; set; }

        public SMRUiFilterListViewModel(SMRUiFilterList SMRUiFilterList)
            : base(SMRUiFilterList)
        {

        }

        public void SetList(List<SmrItemFilter> list)
        {
            List = new ObservableCollection<SmrItemFilter>(list);
            OnPropertyChanged("List");
            // IsAllChecked comes out true when every filter is selected, and also when the list is
            // empty, since the loop never finds an unselected entry.
            IsAllChecked = AreAllChecked();
            OnPropertyChanged("IsAllChecked");
        }

        internal void SetCheck(bool isChecked)
        {
            foreach (SmrItemFilter smrItemFilter in List)
            {
                smrItemFilter.IsSelected = isChecked;
            }
        }

        private bool AreAllChecked()
        {
            foreach (SmrItemFilter smrItemFilter in List)
            {
                if (!smrItemFilter.IsSelected)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
