/*
 * Displays the Windows shell's system icon for a file name or folder at one of three sizes, and
 * the file does not need to exist. Setting the name, item type or size, and the Loaded event, each
 * rerun UpdateImageSource. That method builds a key from the extension, item type and size, and
 * reuses the image source ImageSourceCache holds for that key. Otherwise it asks the shell for the
 * icon index, takes the icon from the matching system image list and caches the bitmap. SetSource
 * then applies the inverse device scale so icons keep their pixel size.
 */
namespace GalvaRia.Util
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using GalvaRia.Model;
    using Shared.Native;
    using ItemType = Model.ItemIdentifier.ItemType;
    using Utilities = Utilities;
    using static Shared.Native.Shell32;
    using static Shared.Native.Shell32.NativeMethods;
    using static Shared.Native.User32.NativeMethods;

    public class ShellIcon : Image
    {
        public ShellIcon()
        {
            // Nearest-neighbour scaling keeps icon edges sharp under the inverse DPI transform.
            // The get-only properties below block reassignment through a ShellIcon reference.
            base.VisualBitmapScalingMode = BitmapScalingMode.NearestNeighbor;
            base.Stretch = Stretch.Uniform;
            this.Loaded += (s, e) => this.UpdateImageSource();
        }

        public new BitmapScalingMode VisualBitmapScalingMode { get { return base.VisualBitmapScalingMode; } }
        public new Stretch Stretch { get { return base.Stretch; } }

        public string SourceName
        {
            set { this.SetValue(ShellIcon.SourceNameProperty, value); }
        }

        public ItemType ItemType
        {
            set { this.SetValue(ShellIcon.ItemTypeProperty, value); }
        }

        public IconSizeType IconSize
        {
            set { this.SetValue(ShellIcon.IconSizeProperty, value); }
        }

        private static void OnSourceNamePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var shellIcon = source as ShellIcon;
            shellIcon.UpdateImageSource();
        }

        private static void OnItemTypePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var shellIcon = source as ShellIcon;
            shellIcon.UpdateImageSource();
        }

        private static void OnIconSizePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var shellIcon = source as ShellIcon;
            shellIcon.UpdateImageSource();
        }

        /// <summary>
        /// Icons for these extensions are fetched at Medium instead of Large.
        /// </summary>
        private static readonly HashSet<string> iconExtensionWhitelist = new HashSet<string>() { ".msi", ".vbs", ".cat", ".crt" };

        private void UpdateImageSource()
        {
            var oSourceName = this.GetValue(ShellIcon.SourceNameProperty);
            var oItemType = this.GetValue(ShellIcon.ItemTypeProperty);
            var oIconSize = this.GetValue(ShellIcon.IconSizeProperty);
            // Item type and size have registered defaults, so in practice only a missing name
            // stops the update.
            if (oSourceName == null || oItemType == null || oIconSize == null)
            {
                return;
            }

            var sourceName = oSourceName as string;
            var extension = sourceName.SafeGetExtension();
            var itemType = (ItemType)oItemType;

            var iconSize = (IconSizeType)oIconSize;
            if (iconExtensionWhitelist.Contains(extension) && iconSize == IconSizeType.Large)
            {
                iconSize = IconSizeType.Medium;
            }

            // For example, report.TXT as a file at Medium size gives the key .txt.File.Medium,
            // which every .txt file shares.
            var imageSourceKey = $"{extension}.{itemType}.{iconSize}";
            var imageSource = ImageSourceCache.GetImageSource(imageSourceKey);
            if (imageSource != null)
            {
                this.SetSource(imageSource);
                return;
            }

            // With SHGFI_USEFILEATTRIBUTES the shell works from the name and the attribute passed
            // in rather than a file on disk. SHGFI_SYSICONINDEX makes it fill iIcon with the index
            // into the system image list.
            var flags = SHGFIFlags.SHGFI_USEFILEATTRIBUTES | SHGFIFlags.SHGFI_SYSICONINDEX;
            var fileAttribute = FileAttributeFlags.FILE_ATTRIBUTE_NORMAL;
            // Any item type other than File is looked up as a directory.
            if (itemType != ItemType.File)
            {
                fileAttribute = FileAttributeFlags.FILE_ATTRIBUTE_DIRECTORY;
            }

            var shinfo = new SHFILEINFO();
            var hr = SHGetFileInfo(sourceName, fileAttribute, shinfo, (uint)Marshal.SizeOf(shinfo), flags);
            // On this and the later early returns, the control keeps its current Source and
            // nothing is cached.
            if (hr == UIntPtr.Zero)
            {
                return;
            }

            IImageList rawImageList = null;
            var iidIMAGELIST = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");
            // The size enum's values are passed as-is as the image-list selector, so they must
            // match the corresponding SHILFlags values.
            var result = SHGetImageList((SHILFlags)iconSize, ref iidIMAGELIST, out rawImageList);
            if (result != 0 || rawImageList == null)
            {
                return;
            }

            var hIcon = IntPtr.Zero;
            result = rawImageList.GetIcon(shinfo.iIcon, ImageListDrawFlags.ILD_TRANSPARENT, out hIcon);
            if (result != 0 || hIcon == IntPtr.Zero)
            {
                return;
            }

            imageSource = Imaging.CreateBitmapSourceFromHIcon(hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // The control shows whatever AddImageSource returns for this key.
            this.SetSource(ImageSourceCache.AddImageSource(imageSourceKey, imageSource));

            // The handle is released once the bitmap source has been built from it and shown.
            DestroyIcon(hIcon);
        }

        private void SetSource(ImageSource img)
        {
            var presentationSource = PresentationSource.FromVisual(this);
            if (presentationSource?.CompositionTarget == null)
            {
                // Not yet presented; the scale is applied when Loaded runs the update again.
                this.Source = img;
                return;
            }

            // This is the same inverse-DPI scale DPIImage uses: at a device scale of 1.25, a
            // 32-pixel icon is laid out at 25.6 units and drawn on 32 screen pixels.
            var ct = presentationSource.CompositionTarget.TransformToDevice;
            var st = new ScaleTransform(1.0 / ct.M11, 1.0 / ct.M22);
            if (st.CanFreeze)
            {
                st.Freeze();
            }

            this.LayoutTransform = st;
            this.Source = img;
        }

        public static readonly DependencyProperty SourceNameProperty =
            DependencyProperty.Register("SourceName", typeof(string), typeof(ShellIcon), new FrameworkPropertyMetadata(null, OnSourceNamePropertyChanged));

        public static readonly DependencyProperty ItemTypeProperty =
            DependencyProperty.Register("ItemType", typeof(ItemType), typeof(ShellIcon), new FrameworkPropertyMetadata(ItemType.File, OnItemTypePropertyChanged));

        public static readonly DependencyProperty IconSizeProperty =
            DependencyProperty.Register("IconSize", typeof(IconSizeType), typeof(ShellIcon), new FrameworkPropertyMetadata(IconSizeType.Medium, OnIconSizePropertyChanged));

        public enum IconSizeType
        {
            Small = 0x0,
            Medium = 0x2,
            Large = 0x4
        }
    }
}
