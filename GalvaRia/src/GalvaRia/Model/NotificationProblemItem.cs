namespace GalvaRia.Model
{
    /// <summary>
    /// For Problem Items, we need a special implementation of the Notification view & view model
    /// to make sense out of the title, message text, and buttons.
    /// This class provides the values needed by the body of the Notification in a special way.
    /// </summary>
    internal class NotificationProblemItem
    {
        public NotificationProblemItem(string name, string path, ItemIdentifier id)
        {
            FileName = name;
            FullPath = path;
            ID = id;
        }
        public string FileName { get; }
        public string FullPath { get; }
        public ItemIdentifier ID {  get; }

        /// <summary>
        /// Constant layout values for the notification body; every instance returns icon size 24
        /// and font size 13.
        /// </summary>
        public int IconSize => 24;
        public int DefaultFontSize { get => 13; }

    }
}
