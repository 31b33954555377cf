/*
 * Models one node of the hide/unhide folder tree: its identity, its name and a tri-state hidden
 * flag, where true is hidden, false is shown and null is mixed. Toggling the checkbox pushes the
 * new state down to every descendant, recomputes each ancestor from its children, and then
 * notifies the dashboard. Expanding a folder shows a single spinner pseudo-child and asks the
 * dashboard for children. Once children arrive through MergeChildrenItems and AreChildrenPending
 * is cleared, the real children show and the expansion time is reported. StartingHiddenState keeps
 * the last received state, so HiddenStateChanged can detect user edits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Shared;
using Shared.UI;

namespace GalvaRia.Model
{
    /// <summary>
    /// Represents a folder in the tree.
    /// </summary>
    /// <remarks>
    /// Contains sub-items if any sub-folders.
    /// </remarks>
    internal sealed class FolderTreeViewItem : TreeItem
    {
        /// <summary>
        /// The node starts with no parent and no children; within this class only
        /// MergeChildrenItems sets Parent. StartingHiddenState copies isHidden, so a new node
        /// reports no change.
        /// </summary>
        internal FolderTreeViewItem
        (
            ItemIdentifier id,
            string name,
            bool? isHidden,
            int depth,
            bool isMFO = false
        )
        {
            ID = id;
            Name = name;
            IsHidden = isHidden;
            StartingHiddenState = isHidden;
            Parent = null;
            Children = new ObservableCollectionEx<FolderTreeViewItem>();
            Depth = depth;
            IsMFO = isMFO;
            FolderExpansionStopwatch = new Stopwatch();
        }

        /// <summary>
        /// Updates the original item in-place with the properties from the new child item,
        /// then adds the new child item to the new list of children.
        /// </summary>
        /// <param name="newChildren"></param>
        internal void MergeChildrenItems(IEnumerable<FolderTreeViewItem> newChildren)
        {
            // Children are rebuilt in the order of newChildren, and old children absent from it
            // are dropped. Existing node objects are reused, so their expansion state and their
            // own children are kept.
            var rebuiltChildrenList = new ObservableCollectionEx<FolderTreeViewItem>();
            // ToDictionary throws if two current children share an ID.
            var oldChildrenMap = Children.ToDictionary(child => child.ID);

            foreach (var newChild in newChildren)
            {
                if (oldChildrenMap.TryGetValue(newChild.ID, out var sameChild))
                {
                    sameChild.Name = newChild.Name;
                    sameChild.Parent = this;

                    // This is read before StartingHiddenState is overwritten, so a pending user
                    // edit on the old node is kept and only untouched nodes take the incoming
                    // IsHidden. For example, with an old start of false, a user choice of true and
                    // a new start of false, IsHidden stays true and HiddenStateChanged stays true.
                    var hasHiddenStateChanged = sameChild.HiddenStateChanged;
                    sameChild.StartingHiddenState = newChild.StartingHiddenState;
                    if (!hasHiddenStateChanged)
                    {
                        sameChild.IsHidden = newChild.IsHidden;
                    }

                    // Folders carry their own MFO flag, while non-folder items inherit this node's
                    // IsMFO.
                    if (newChild.ID.IType == ItemIdentifier.ItemType.Folder)
                    {
                        sameChild.IsMFO = newChild.IsMFO;
                    }
                    else
                    {
                        sameChild.IsMFO = IsMFO;
                    }

                    rebuiltChildrenList.Add(sameChild);
                }
                else
                {
                    if (newChild.ID.IType != ItemIdentifier.ItemType.Folder)
                    {
                        newChild.IsMFO = IsMFO;
                    }
                    
                    newChild.Parent = this;
                    rebuiltChildrenList.Add(newChild);
                }
            }

            // Replacing the collection raises no property change here; DisplayedChildren returns
            // the new collection on its next read.
            Children = rebuiltChildrenList;
        }

        /// <summary>
        /// Holds the hidden state as last received; HiddenStateChanged compares IsHidden against
        /// it.
        /// </summary>
        public bool? StartingHiddenState { get; set; } = false;

        public ItemIdentifier ID { get; private set; }
        public string Name { get; private set; }
        public bool? IsHidden { get; private set; }

        public FolderTreeViewItem Parent { get; private set; }
        public int Depth { get; private set; }
        public bool IsMFO { get; set; } 
        public Stopwatch FolderExpansionStopwatch { get; set; }

        public ObservableCollectionEx<FolderTreeViewItem> Children { get; private set; }
        /// <summary>
        /// Pointer to the dashboard so that clicks to the check box can report to the
        /// dashboard for enabled Apply button logic.
        /// </summary>
        internal UI.HideUnhideDashboardViewModel Dashboard { get; set; }

        public bool IsFolder => ID.IType == ItemIdentifier.ItemType.Folder;

        /// <summary>
        /// Non-folders show no children. A folder that is collapsed or still waiting shows the
        /// one-item spinner list, so a collapsed folder always has one displayed child, which the
        /// IsExpanded setter requires.
        /// </summary>
        public override IObservableCollection<TreeItem> DisplayedChildren
        {
            get
            {
                if (!IsFolder) return NoChildren;
                if (!IsExpanded || AreChildrenPending) return loadingSpinnerPseudoChildList;
                return Children;
            }
        }

        /// <summary>
        /// A single list shared by all nodes, holding only the spinner singleton.
        /// </summary>
        private static readonly ObservableCollectionEx<TreeItem> loadingSpinnerPseudoChildList =
            new ObservableCollectionEx<TreeItem>() { LoadingSpinnerPseudoItem.Instance };

        public bool? IsChecked
        {
            // Checked means not hidden, and the mixed state null also reads as checked.
            get => IsHidden == null ? true : !(bool)IsHidden;
            set
            {
                // The new hidden state is the toggle of the current one, not taken from value.
                // Shown (false) becomes hidden (true), hidden becomes shown, and mixed (null)
                // becomes hidden, because !null is null and ?? then gives true.
                bool boolValue = !IsHidden ?? true;
                SetIsChecked(boolValue, updateAncestors: true, updateDescendants: true);
                // The dashboard is notified only after the whole subtree and the ancestor chain
                // have been updated.
                Dashboard?.OnItemChangeHiddenState();
            }
        }

        /// <summary>
        /// For purposes of determining checkbox state, this bool tells us if
        /// this item is *not* meant to be ignored, but rather, should be
        /// considered "checked".
        /// </summary>
        public bool IsCheckboxChecked => IsHidden == false || IsHidden == null;

        /// <summary>
        /// For purposes of determining checkbox state, this bool tells us if
        /// this item is hidden but *not* indeterminate.
        /// </summary>
        public bool IsCheckboxUnchecked => IsHidden == true;

        /// <summary>
        /// newHiddenState is a hidden flag, where true means hidden. Nothing happens when it equals
        /// the current state, so the descendants of an unchanged node are left as they are.
        /// </summary>
        public void SetIsChecked
        (
            bool? newHiddenState,
            bool updateAncestors,
            bool updateDescendants
        ) {
            if (newHiddenState != IsHidden)
            {
                IsHidden = newHiddenState;
                OnPropertyChanged("IsChecked");

                // Ancestors are walked upward with updateDescendants false so that siblings are
                // not overwritten; each parent recomputes its state from all of its children.
                if (updateAncestors && Parent != null)
                {
                    var newParentCheckedState = Parent.ComputeNewCheckboxStateFromChildrenStates();
                    Parent.SetIsChecked(newParentCheckedState, true, false);
                }

                if (updateDescendants)
                {
                    // Each descendant gets the same state with updateAncestors false, which avoids
                    // recomputing this node once per child.
                    foreach (FolderTreeViewItem child in Children)
                    {
                        child.SetIsChecked
                        (
                            newHiddenState,
                            false,
                            true
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Computes an appropriate checkbox state given an item's children's
        /// checkbox states, double-checking against the item's previous
        /// checkbox state.
        /// </summary>
        /// <returns></returns>
        internal bool? ComputeNewCheckboxStateFromChildrenStates()
        {
            // A node with no children keeps its own state.
            if (Children.Count == 0) return IsHidden;

            var firstChild = Children[0];

            // When all children agree, the parent takes their state, except that a currently
            // checked parent whose children are all hidden turns mixed. For example, a shown
            // parent whose only child is set to true gets null, not true; children all false give
            // false; any disagreement gives null.
            if (Children.All(child => child.IsHidden == firstChild.IsHidden))
            {
                if (IsCheckboxChecked && firstChild.IsCheckboxUnchecked)
                {
                    // If the first child was in a different state previously,
                    // then we will return null
                    return null;
                }

                return firstChild.IsHidden;
            }

            return null;
        }

        /// <summary>
        /// True while the current state differs from the last received one; null and false count as
        /// different.
        /// </summary>
        public bool HiddenStateChanged => IsHidden != StartingHiddenState;

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                // Expansion changes are refused whenever DisplayedChildren is empty, as it always
                // is for a non-folder.
                if (DisplayedChildren.Count == 0) return;
                if (value == isExpanded) return;

                isExpanded = value;
                // This writes the field, not the property, so no metric is queued here;
                // DisplayedChildren is notified below. Only expanding restarts the timer and
                // requests children.
                areChildrenPending = true;

                if (isExpanded)
                {
                    FolderExpansionStopwatch.Restart();
                    Logger.Info($"User expanded folder with ID {ID.Id}");
                    Dashboard?.BeginGetFolderChildrenIpc(ID);
                }
                
                OnPropertyChanged(nameof(IsExpanded));
                OnPropertyChanged(nameof(DisplayedChildren));
            }
        }

        public bool AreChildrenPending
        {
            get => areChildrenPending;
            set
            {
                if (value == areChildrenPending) return;
                
                areChildrenPending = value;
                OnPropertyChanged(nameof(DisplayedChildren));

                // Metrics are skipped for the root and whenever pending is set back to true. The
                // work is queued at Loaded priority, which WPF runs after pending data-binding and
                // render work.
                if (!areChildrenPending && ID != ItemIdentifier.MilarenRoot)
                {
                    SafeUIDispatcher.BeginInvoke
                    (
                        System.Windows.Threading.DispatcherPriority.Loaded,
                        new Action(() =>
                        {
                            // The elapsed time is read inside the queued action, so it includes
                            // the time spent waiting in the dispatcher queue; the stopwatch is
                            // never stopped.
                            var folderExpandElapsedTime = FolderExpansionStopwatch.Elapsed;

                            // first send the metric to the engine
                            Dashboard?.SendFolderExpansionTimeElapsedMetric
                            (
                                folderExpandElapsedTime,                        // totalExpansionTime
                                Children.Count,                                 // numChildren
                                MilarenFolderFetchWasRequired,                      // wasContentFetchRequired
                                Depth                                           // folderDepth
                            );
                            var folderExpandFlurryArgs = GalvaRia.UI.HideUnhideDashboardViewModel.FormatElapsedTimeString(folderExpandElapsedTime) + " seconds after expansion";
                            var folderFetchWasAvailableLocallyString = $"Folder " + (MilarenFolderFetchWasRequired ? "was not" : "was") + " available locally.";

                            if (Children.Count > 0)
                            {
                                Logger.Info($"UI displayed children of folder with ID {ID}, {folderExpandFlurryArgs} (total children: {Children.Count}). {folderFetchWasAvailableLocallyString}");
                            }
                            else
                            {
                                Logger.Info($"UI finished expanding empty folder with ID {ID.Id}, {folderExpandFlurryArgs}. {folderFetchWasAvailableLocallyString}");
                            }
                        })
                    );
                }
            }
        }

        /// <summary>
        /// Only read here, for the metric and the log text; nothing in this class sets it.
        /// </summary>
        public bool MilarenFolderFetchWasRequired { get; set; }

        private bool isExpanded = false;
        /// <summary>
        /// Starts true, so a folder's first expansion shows the spinner until its children arrive.
        /// </summary>
        private bool areChildrenPending = true;
    }
}
