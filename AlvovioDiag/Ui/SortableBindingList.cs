/*
 * Sorts BindingList contents in place by one property. ApplySortCore records the property and
 * direction, reorders the inner List<T> with a SortComparer built from them, then raises a single
 * Reset so bound views reload every row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Alvovio.Diag.Ui
{
    internal class SortComparer<T> : IComparer<T>
    {
        private PropertyDescriptor _PropDesc;
        private ListSortDirection _Direction;

        public SortComparer(PropertyDescriptor propDesc, ListSortDirection direction)
        {
            _PropDesc = propDesc;
            _Direction = direction;
        }

        /// <summary>
        /// Compares the sort property's values, read from each item through the PropertyDescriptor,
        /// not the items themselves.
        /// </summary>
        int IComparer<T>.Compare(T x, T y)
        {
            var xValue = _PropDesc.GetValue(x);
            var yValue = _PropDesc.GetValue(y);
            return CompareValues(xValue, yValue, _Direction);
        }

        /// <summary>
        /// Tries x's IComparable first, then y's with the sign flipped, then the ToString texts of
        /// unequal non-null values. Two nulls, or a null beside a non-comparable value, give 0. For
        /// example, 3 and 5 ascending give a negative result, so 3 comes first; descending negates
        /// it and 5 leads.
        /// </summary>
        private int CompareValues(object xValue, object yValue, ListSortDirection direction)
        {
            int compareResult = 0;
            if (xValue is IComparable) {
                compareResult = ((IComparable)xValue).CompareTo(yValue);
            } else if (yValue is IComparable) {
                compareResult = -((IComparable)yValue).CompareTo(xValue);
            } else if (xValue != null && yValue != null && !xValue.Equals(yValue)) {
                compareResult = xValue.ToString().CompareTo(yValue.ToString());
            }
            return (direction == ListSortDirection.Ascending) ? compareResult : compareResult * -1;
        }
    }

    /// <summary>
    /// Extends the BindingList object to support sorting which is required by the
    /// DataGridView.
    /// </summary>
    public class SortableBindingList<T> : BindingList<T>
    {
        private bool _Sorted;
        private ListSortDirection _SortDirection;
        private PropertyDescriptor _SortProperty;

        public SortableBindingList() : base() {}

        /// <summary>
        /// BindingList wraps the given list rather than copying it, so sorting reorders the
        /// caller's list too.
        /// </summary>
        public SortableBindingList(IList<T> list) : base(list) { }

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }
        
        protected override bool IsSortedCore
        {
            get { return _Sorted; }
        }
        
        protected override ListSortDirection SortDirectionCore
        {
            get { return _SortDirection; }
        }
        
        protected override PropertyDescriptor SortPropertyCore
        {
            get { return _SortProperty; }
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            _SortDirection = direction;
            _SortProperty = prop;
            _Sorted = true;

            // The sort state is recorded even when Items is not a List<T>. In that case nothing is
            // reordered and no Reset is raised, yet IsSortedCore reports true.
            List<T> items = this.Items as List<T>;
            if (items == null) return;

            var sortComparer = new SortComparer<T>(prop, direction);
            items.Sort(sortComparer);
            
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
    }
}
