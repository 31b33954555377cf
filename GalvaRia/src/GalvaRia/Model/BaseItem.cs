/*
 * Common item state: a busy flag, an identifier and a name, non-null by default and settable only
 * by subclasses.
 */
using GalvaRia.Properties;

namespace GalvaRia.Model
{
	public class BaseItem : Shared.UI.NotifyPropertyChangedBase
	{
		public bool Busy { get; protected set; }
		public ItemIdentifier ID { get; protected set; } = new ItemIdentifier(string.Empty, ItemIdentifier.ItemType.File, ItemIdentifier.FileSystem.Local);
		public string Name { get; protected set; } = string.Empty;
	}
}
