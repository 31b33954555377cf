using System.Security;
using Shared;
using Shared.UI;

namespace GalvaRia.Model
{
    /// <summary>
    /// A singleton class returned by|TreeItem.DisplayedChildren when the item is expanded, but
    /// still waiting on children to become available. Displays a loading spinner icon.
    /// </summary>
    internal sealed class LoadingSpinnerPseudoItem : TreeItem
    {
        /// <summary>
        /// One shared instance fills every folder's placeholder list, so it must hold no per-folder
        /// state.
        /// </summary>
        public static LoadingSpinnerPseudoItem Instance { get; } = new LoadingSpinnerPseudoItem();

        private LoadingSpinnerPseudoItem()
        {
            // private constructor to enforce singleton pattern
        }
    }
}
