/*
 * Tree node for a hide/unhide view. Checking or unchecking a node cascades to its whole subtree,
 * while null (indeterminate) leaves children alone.
 */
using System.Collections.Generic;

namespace GalvaRia.Model
{
	public class HideUnhideItem : BaseItem
	{
		public List<HideUnhideItem> Children { get; } = new List<HideUnhideItem>();
		/// <summary>
		/// Nodes start checked.
		/// </summary>
		private bool? isChecked = true;
		private bool isExpanded;

		internal HideUnhideItem(ItemIdentifier id, string name, string parentName)
		{
			Name = name;
			ID = id;
			// Items without a parent name fall under the all-files resource name.
			ParentName = string.IsNullOrEmpty(parentName) ? Properties.Resources.AllFilesName : parentName;
		}
		public bool ExplicitHide { get; set; }
		public bool IsFolder => ID.IType == ItemIdentifier.ItemType.Folder;
		public string ParentName { get; }
		public bool? IsChecked
		{
			get => isChecked;
			set 
			{ 
				if (value != isChecked)
				{
					isChecked = value;
					if (isChecked != null) //Don't change children if null (indeterminate).
						Children.ForEach(c => c.IsChecked = isChecked);
					OnPropertyChanged(nameof(IsChecked));
				}
			}
		}
		public bool IsExpanded
		{
			get => isExpanded;
			set { if (value != isExpanded) { isExpanded = value; OnPropertyChanged(nameof(IsExpanded)); } }
		}
	}
}
