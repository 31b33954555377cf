using System;
using System.Windows.Media;
using Shared.UI;

namespace GalvaRia.Model
{
    /// <summary>
    /// Represents a list item
    /// </summary>
    public class ListItem : NotifyPropertyChangedBase
    {
        #region Public Members

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; protected set; } = string.Empty;

        /// <summary>
        /// Empty rather than null by default, like Name and Description.
        /// </summary>
        public string GroupName { get; protected set; } = string.Empty;
        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; protected set; } = string.Empty;

        /// <summary>
        /// Item identifier i.e. item id and type
        /// </summary>
        public ItemIdentifier ID { get; protected set; } = ItemIdentifier.DefaultFileIdentifier;

        /// <summary>
        /// Item's bool busy is TRUE or status is pending then this is set to
        /// TRUE
        /// </summary>
        public bool Busy { get; protected set; }

        /// <summary>
        /// Tooltip to display when the mouse hovers the item
        /// </summary>
        public string ItemTooltip { get; protected set; }

        /// <summary>
        /// Null unless a subclass sets it; OpenFile sets it to the directory path.
        /// </summary>
        public string DescriptionTooltip { get; protected set; }
            
        /// <summary>
        /// Default action, default is with, the file action is known (available to the user).
        /// </summary>
        public string DefaultActionText { get; protected set; }

        /// <summary>
        /// Default action button tooltip
        /// </summary>
        public string DefaultActionTextTooltip { get; protected set; }

        private ImageSource alternateImage;
        /// <summary>
        /// The only property here that raises change notification. The others notify nothing, so
        /// subclasses should set them before the item is bound.
        /// </summary>
        public ImageSource AlternateImage
        {
            get => alternateImage;
            set
            {
                // Reference comparison skips a notification when the same image is assigned again.
                if (alternateImage == value) return;

                alternateImage = value;
                OnPropertyChanged("AlternateImage");
            }
        }

        /// <summary>
        /// Status icon name
        /// </summary>
        public string StatusIconSourceName { get; protected set; }

        /// <summary>
        /// Status icon tootip. Indicated shared by whom.
        /// </summary>
        public string StatusIconTooltip { get; protected set; }

        /// <summary>
        /// Type icon name
        /// </summary>
        public string TypeIconSourceName { get; protected set; }

        /// <summary>
        /// False unless a subclass sets it.
        /// </summary>
        public bool HasInfo { get; protected set; }

        #endregion
    }
}
