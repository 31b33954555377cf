using System.Collections.Generic;

namespace GalvaRia
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary> A read-only view of an observable collection; covariant, so a collection of a derived item type serves as one of its base. </summary>
    public interface IObservableCollection<out T> : IReadOnlyList<T>, System.Collections.Specialized.INotifyCollectionChanged
    {
    }

    public class ObservableCollectionEx<T> : ObservableCollection<T>, IObservableCollection<T>
    {
        public ObservableCollectionEx()
            : base()
        {
        }
        public ObservableCollectionEx(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public ObservableCollectionEx(List<T> list)
            : base(list)
        {
        }

        /// <summary>
        /// Items are added one by one, so each raises its own change notification. A null range
        /// adds nothing and returns 0.
        /// </summary>
        public int AddRange(IEnumerable<T> range)
        {
            if (range == null)
            {
                return 0;
            }

            int count = 0;
            foreach (T item in range)
            {
                this.Add(item);
                ++count;
            }

            return count;
        }
    }
}
