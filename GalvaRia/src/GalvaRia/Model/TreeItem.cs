/*
 * Base node for tree views that by default shows no children, using one empty collection shared by
 * every instance.
 */
using Shared;
using Shared.UI;

namespace GalvaRia.Model
{
    public abstract class TreeItem : NotifyPropertyChangedBase
    {
        protected static IObservableCollection<TreeItem> NoChildren { get; } = new ObservableCollectionEx<TreeItem>();

        public virtual IObservableCollection<TreeItem> DisplayedChildren => NoChildren;
    }
}
