/*
 * Supplies one shared TreeItem that adds no members of its own.
 */
using System.Windows;
using System.Windows.Automation;

namespace GalvaRia.Model {
    /// <summary>
    ///   ChildrenForceに追加する空アイテム用Singleton
    /// </summary>
    sealed class EmptyPseudoItem : TreeItem {
        /// <summary>
        /// Private, so Instance stays the only object of this type.
        /// </summary>
        private EmptyPseudoItem() {
        }

        public static EmptyPseudoItem Instance { get; } = new EmptyPseudoItem();
    }
}
