using BelleLin;

namespace GalvaRia.Model
{
    public sealed class SearchFolder
    {
        /// <summary>
        /// MilarenRoot is only an initializer; the constructor always replaces it.
        /// </summary>
        public ItemIdentifier ID { get; private set; } = ItemIdentifier.MilarenRoot;

        /// <summary>
        /// System path of the search folder
        /// </summary>
        public string SysPath { get; }

        public string Name { get; }

        internal SearchFolder(ItemIdentifier id, string path)
        {
            ID = id;
            SysPath = path;
            // A trailing separator in path yields an empty Name.
            Name = System.IO.Path.GetFileName(path);
        }

        public override string ToString() => $"{{ id: {ID}, path: '{SysPath}' }}";
    }
}
