/*
 * Observable collection that can append many items while raising only one change notification.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace GalvaRia.Util
{
    public class ObservableCollectionEx<T> : ObservableCollection<T> 
    {
        public ObservableCollectionEx() : base() { }
        public ObservableCollectionEx(IEnumerable<T> collection) : base(collection) { }
        public ObservableCollectionEx(List<T> list) : base(list) { }

        public bool AddRange(IEnumerable<T> range)
        {
            // A null or empty range returns false and raises no events.
            if (range == null)
                return false;

            bool changed = false;
            foreach (var item in range)
            {
                // Writing to Items skips the per-item CollectionChanged events that Add would
                // raise.
                this.Items.Add(item);
                changed = true;
            }

            if (changed)
            {
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                // A single Reset tells bound views to reread the whole list instead of applying
                // each addition.
                OnCollectionChanged(
                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            return changed;
        }
    }
}
