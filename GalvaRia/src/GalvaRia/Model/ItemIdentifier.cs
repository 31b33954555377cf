/*
 * Identifies an item by id, item type and file system, and converts it to and from the BelleLin
 * identifier type. Equality and hashing use all three parts, so two instances built separately
 * from the same values act as the same dictionary or set key. The nested Enums helper maps each
 * local enum value to the BelleLin value of the same name and back, and every conversion path goes
 * through it.
 */
using System;

using Logger = Shared.Logger;

namespace GalvaRia.Model
{
    public sealed class ItemIdentifier
    {
        public const string MilarenRootFolderId = "0";
        
        
        public ItemIdentifier(string id, ItemType itemType, FileSystem fileSystem)
        {
            this.Id = id;
            this.IType = itemType;
            this.ItemFileSystem = fileSystem;
        }

        /// <summary>
        /// Converts both enums through Enums.Convert, so an out-of-range BelleLin value is logged
        /// and throws here, before the object is built.
        /// </summary>
        public ItemIdentifier(BelleLin.ItemIdentifier item)
        {
            this.Id = item.Id;
            this.IType = Enums.Convert(item.ItemType);
            this.ItemFileSystem = Enums.Convert(item.FileSystem);
        }

        public string Id { get; }

        public ItemType IType { get; }

        public FileSystem ItemFileSystem { get; }

        /// <summary>
        /// Joins the three parts with '|' and writes the enums as their numbers: id "42", Folder
        /// (0), Milaren (1) gives "42|0|1".
        /// </summary>
        public string DictionaryKey
        {
            get { return $"{this.Id}|{(int)this.IType}|{(int)this.ItemFileSystem}"; }
        }
        
        /// <summary>
        /// The cloud store's root folder, built from MilarenRootFolderId and compared by value like any
        /// other identifier.
        /// </summary>
        public static readonly ItemIdentifier MilarenRoot = new ItemIdentifier(MilarenRootFolderId, ItemType.Folder, FileSystem.Milaren);
        /// <summary>
        /// An empty id typed as a local file, usable as a placeholder value that compares by value
        /// like any other identifier.
        /// </summary>
        public static readonly ItemIdentifier DefaultFileIdentifier = new ItemIdentifier(String.Empty, ItemType.File, FileSystem.Local);
                
        /// <summary>
        /// Builds a new BelleLin object each call, mapping both enums through Enums so unknown
        /// values throw rather than pass through.
        /// </summary>
        public static BelleLin.ItemIdentifier Convert(ItemIdentifier item)
        {
            return new BelleLin.ItemIdentifier
            {
                Id = item.Id,
                ItemType = Enums.Convert(item.IType),
                FileSystem = Enums.Convert(item.ItemFileSystem)
            };
        }
        
        public override string ToString()
        {
            return "{ " + $"id: {this.Id}, type: {this.IType}, fs: {this.ItemFileSystem}" + " }";
        }
        
        /// <summary>
        /// The 'as' cast gives null for any other type, so those compare unequal instead of
        /// throwing.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ItemIdentifier;
            return other != null && this.Equals(other);
        }

        /// <summary>
        /// Id uses string ==, which compares by ordinal value, not by reference.
        /// </summary>
        public bool Equals(ItemIdentifier other)
        {
            return (other != null)
                   && (this.Id == other.Id)
                   && (this.IType == other.IType)
                   && (this.ItemFileSystem == other.ItemFileSystem);
        }

        /// <summary>
        /// Hashes the DictionaryKey, which is built from the same three parts that Equals checks,
        /// so equal identifiers always get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return this.DictionaryKey.GetHashCode();
        }

        /// <summary>
        /// This local enum corresponds to the ItemType enum we pass to bqui2ipc
        /// </summary>
        public enum ItemType
        {
            Folder,
            Legacy_Package,
            Package,
            File
        }
        
        /// <summary>
        /// This local enum corresponds to the FileSystem enum we pass to bqui2ipc
        /// </summary>
        public enum FileSystem
        {
            Local,
            Milaren
        }
        
        public static class Enums
        {
            /// <summary>
            /// Any value not among the four named members, such as an integer cast to the enum,
            /// falls out of the switch, is logged and raises InvalidEnumArgumentException.
            /// </summary>
            public static ItemType Convert(BelleLin.ItemType value)
            {
                switch (value)
                {
                    case BelleLin.ItemType.File:
                        return ItemType.File;

                    case BelleLin.ItemType.Folder:
                        return ItemType.Folder;

                    case BelleLin.ItemType.Legacy_Package:
                        return ItemType.Legacy_Package;

                    case BelleLin.ItemType.Package:
                        return ItemType.Package;
                }

                Logger.Error($"Bad enum - value: {value}");
                throw new System.ComponentModel.InvalidEnumArgumentException();
            }

            /// <summary>
            /// Maps back by name, so a round trip through both Convert overloads returns the
            /// starting value.
            /// </summary>
            public static BelleLin.ItemType Convert(ItemType value)
            {
                switch (value)
                {
                    case ItemType.File:
                        return BelleLin.ItemType.File;

                    case ItemType.Folder:
                        return BelleLin.ItemType.Folder;

                    case ItemType.Package:
                        return BelleLin.ItemType.Package;

                    case ItemType.Legacy_Package:
                        return BelleLin.ItemType.Legacy_Package;
                }

                Logger.Error($"Bad enum - value: {value}");
                throw new System.ComponentModel.InvalidEnumArgumentException();
            }

            /// <summary>
            /// Unlisted values are logged and throw, the same as the ItemType conversions.
            /// </summary>
            public static FileSystem Convert(BelleLin.FileSystem value)
            {
                switch (value)
                {
                    case BelleLin.FileSystem.Local:
                        return FileSystem.Local;

                    case BelleLin.FileSystem.Milaren:
                        return FileSystem.Milaren;
                }

                Logger.Error($"Bad enum - value: {value}");
                throw new System.ComponentModel.InvalidEnumArgumentException();
            }

            public static BelleLin.FileSystem Convert(FileSystem value)
            {
                switch (value)
                {
                    case FileSystem.Local:
                        return BelleLin.FileSystem.Local;

                    case FileSystem.Milaren:
                        return BelleLin.FileSystem.Milaren;
                }

                Logger.Error($"Bad enum - value: {value}");
                throw new System.ComponentModel.InvalidEnumArgumentException();
            }
        }
    }
}
