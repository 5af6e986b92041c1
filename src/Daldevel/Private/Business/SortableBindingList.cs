/*
 * Gives a bound grid column sorting by rewriting the list's slots in sorted order and raising one
 * Reset. It records the sort property and direction so the grid can show them. Column properties
 * always come from T, not from the runtime type of the items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Daldevel.Private.Business
{
    /// <summary>
    /// A BindingList that a bound grid can sort by any property of T. Its items are bound through
    /// the properties of T, whatever their own type, so that a derived item added to a bound list
    /// shows in the right columns.
    /// </summary>
    public class SortableBindingList<T> : BindingList<T>, ITypedList
    {
        private bool fIsSorted;
        private PropertyDescriptor fSortProperty;
        private ListSortDirection fSortDirection;

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        protected override bool IsSortedCore
        {
            get { return fIsSorted; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return fSortProperty; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return fSortDirection; }
        }

        protected override void ApplySortCore(PropertyDescriptor aProperty, ListSortDirection aDirection)
        {
            // A copy is taken because Items is overwritten slot by slot below.
            List<T> lItems = new List<T>(Items);
            int lSign = aDirection == ListSortDirection.Ascending ? 1 : -1;
            // Stable sort, so equal values keep their capture order.
            List<KeyValuePair<int, T>> lIndexed = new List<KeyValuePair<int, T>>();
            for (int i = 0; i < lItems.Count; i++)
                lIndexed.Add(new KeyValuePair<int, T>(i, lItems[i]));
            // List.Sort itself is not stable, so ties are broken on the original index.
            lIndexed.Sort(delegate(KeyValuePair<int, T> a, KeyValuePair<int, T> b)
            {
                // Comparer.Default compares the values as IComparable and counts null as less than
                // any value; the sign flips the result for descending.
                int lResult = Comparer.Default.Compare(aProperty.GetValue(a.Value), aProperty.GetValue(b.Value)) * lSign;
                return lResult != 0 ? lResult : a.Key.CompareTo(b.Key);
            });
            bool lRaise = RaiseListChangedEvents;
            // Events are turned off while each slot is written so the grid gets no per-item
            // change; the Reset below redraws it once.
            RaiseListChangedEvents = false;
            try
            {
                for (int i = 0; i < lIndexed.Count; i++)
                    Items[i] = lIndexed[i].Value;
            }
            finally
            {
                // The earlier setting is restored even when a comparison throws.
                RaiseListChangedEvents = lRaise;
            }
            fSortProperty = aProperty;
            fSortDirection = aDirection;
            fIsSorted = true;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] aListAccessors)
        {
            return TypeDescriptor.GetProperties(typeof(T));
        }

        public string GetListName(PropertyDescriptor[] aListAccessors)
        {
            return typeof(T).Name;
        }

        protected override void RemoveSortCore()
        {
            // The items keep their sorted order; only the sort state is cleared.
            fIsSorted = false;
            fSortProperty = null;
        }
    }
}
