using GalvaRia.Model;
using Shared;
using Shared.Native.Shell32;
using static Shared.Native.ImageList;
using Shared.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;

namespace GalvaRia
{
    /// <summary>
    /// An image that shows the shell icon of a file or folder.
    /// </summary>
    public class ShellIcon : Image
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShellIcon"/> class.
        /// </summary>
        public ShellIcon()
        {
            // The base setters are hidden by get-only properties below, so scaling mode and
            // stretch are fixed here and can't be changed from XAML or callers.
            base.VisualBitmapScalingMode = BitmapScalingMode.NearestNeighbor;
            base.Stretch = Stretch.Uniform;
        }

        /// <summary>
        /// Gets gets render option for the image
        /// </summary>
        public new BitmapScalingMode VisualBitmapScalingMode
        {
            get
            {
                return base.VisualBitmapScalingMode;
            }
        }

        /// <summary>
        /// Gets Stretch
        /// </summary>
        public new Stretch Stretch
        {
            get
            {
                return base.Stretch;
            }
        }

        /// <summary>
        /// Gets or sets SourceName.
        ///
        /// SourceName is the string used to retrieve the appropriate icon for this ShellIcon
        /// </summary>
        public string SourceName
        {
            set
            {
                this.SetValue(ShellIcon.SourceNameProperty, value);
            }
        }

        /// <summary>
        /// Sets ItemType.
        ///
        /// The type of the item whose icon is retrieved.
        /// </summary>
        public ItemIdentifier.ItemType ItemType
        {
            set
            {
                this.SetValue(ShellIcon.ItemTypeProperty, value);
            }
        }

        /// <summary>
        /// The size of the icon to retrieve. <see cref="IconSizeType"/> for more information
        /// </summary>
        public IconSizeType IconSize
        {
            set
            {
                this.SetValue(ShellIcon.IconSizeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ShowOverlayIcon.
        ///
        /// ShowOverlayIcon is whether to show the overlay icon if available
        /// </summary>
        public bool ShowOverlayIcon
        {
            set
            {
                this.SetValue(ShellIcon.ShowOverlayIconProperty, value);
            }
        }

        /// <summary>
        /// Does nothing unless overlays are enabled; otherwise re-queries the shell so a changed
        /// sync badge is picked up.
        /// </summary>
        public void CheckOverlayIcon()
        {
            object showOverlayIconValue = GetValue(ShowOverlayIconProperty);
            if (showOverlayIconValue == null || Convert.ToBoolean(showOverlayIconValue) == false)
            {
                return;
            }
            UpdateImageSource();
        }

        /// <summary>
        /// The cast assumes the property is only registered on ShellIcon; any other owner would
        /// make shellIcon null.
        /// </summary>
        private static void OnSourceNamePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ShellIcon shellIcon = source as ShellIcon;
            shellIcon.UpdateImageSource();
        }

        /// <summary>
        /// Called when [item type property changed].
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private static void OnItemTypePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ShellIcon shellIcon = source as ShellIcon;
            shellIcon.UpdateImageSource();
        }

        private static void OnIconSizePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ShellIcon shellIcon = source as ShellIcon;
            shellIcon.UpdateImageSource();
        }

        private static void OnShowOverlayIconPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ShellIcon shellIcon = source as ShellIcon;
            shellIcon.UpdateImageSource();
        }

        // Current overlay index which is used to determmine whether
        // the overlay icon needs to be updated or not
        private int overlayIndex = -1;

        // Item, type and size that overlayIndex belongs to
        private string overlaySource;

        /// <summary>
        /// Each property callback lands here, so a refresh runs once per property change. Returns
        /// early until all four values are available.
        /// </summary>
        private void UpdateImageSource()
        {
            bool showOverlay = false;
            SHFILEINFO shellFileInfo = null;
            IntPtr pOverlayIcon = IntPtr.Zero;
            try
            {
                // Trying to get property values
                object sourceNameValue = this.GetValue(SourceNameProperty);
                object itemTypeValue = this.GetValue(ItemTypeProperty);
                object iconSizeValue = this.GetValue(IconSizeProperty);
                object showOverlayIconValue = this.GetValue(ShowOverlayIconProperty);
                if (sourceNameValue == null ||
                    itemTypeValue == null ||
                    iconSizeValue == null ||
                    showOverlayIconValue == null)
                {
                    return;
                }
                string sourceName = sourceNameValue as string;
                string extension = Shared.Extensions.SafeGetExtension(sourceName);
                ItemIdentifier.ItemType itemType = (ItemIdentifier.ItemType)itemTypeValue;
                // For these extensions a MediumLarge request is served from the Medium image list
                // instead.
                HashSet<string> overriddenSourceExtensions = new HashSet<string> { ".msi", ".vbs", ".cat", ".crt" };
                IconSizeType iconSize = (IconSizeType)iconSizeValue;
                if (overriddenSourceExtensions.Contains(extension) && iconSize == IconSizeType.MediumLarge)
                {
                    iconSize = IconSizeType.Medium;
                }
                showOverlay = Convert.ToBoolean(showOverlayIconValue);

                // Without overlays the shell is asked only for the system image index from
                // attributes, with no file access and no icon handle to free. With overlays the
                // real item is queried and an HICON is returned, which the finally block destroys.
                SHGFIFlags flags = SHGFIFlags.SHGFI_USEFILEATTRIBUTES | SHGFIFlags.SHGFI_SYSICONINDEX;
                if (showOverlay)
                {
                    flags = SHGFIFlags.SHGFI_OVERLAYINDEX | SHGFIFlags.SHGFI_ICON | SHGFIFlags.SHGFI_SYSICONINDEX;
                }

                FileAttributeFlags attrFlags = FileAttributeFlags.FILE_ATTRIBUTE_NORMAL;
                // Anything that is not a File is treated as a directory for icon lookup.
                if (itemType != ItemIdentifier.ItemType.File)
                {
                    attrFlags = FileAttributeFlags.FILE_ATTRIBUTE_DIRECTORY;
                }

                // Get the icon
                shellFileInfo = new SHFILEINFO();
                if (Shared.Native.Shell32.NativeMethods.SHGetFileInfo(sourceName, attrFlags, shellFileInfo, (uint)Marshal.SizeOf(shellFileInfo), flags) == UIntPtr.Zero)
                {
                    return;
                }

                Guid imageListGuid = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");
                IImageList iImageList;
                // Large reads the jumbo list that MediumLarge draws at half size. Any other
                // IconSizeType value is passed straight through as the image list selector, so
                // those enum values must match the shell's image list constants.
                if (Shared.Native.Shell32.NativeMethods.SHGetImageList(iconSize == IconSizeType.Large ? SHILFlags.SHIL_JUMBO : (SHILFlags)iconSize, ref imageListGuid, out iImageList) != 0 || iImageList == null)
                {
                    return;
                }

                ImageListDrawFlags flag = ImageListDrawFlags.ILD_TRANSPARENT;
                int iconIndex = shellFileInfo.iIcon;
                int overlayIconIndex = 0;
                if (showOverlay)
                {
                    // With SHGFI_OVERLAYINDEX the overlay index sits in the top 8 bits of iIcon
                    // and the icon index in the low 24. For example 0x02000015 gives overlay 2 and
                    // icon 0x15.
                    overlayIconIndex = (int)((uint)shellFileInfo.iIcon >> 24);
                    // This step is necessary as each time we call SHGetFileInfo with SHGFI_OVERLAYINDEX, directory file icon will reset its
                    // overlay icon to default even you don't specify SHGFI_USEFILEATTRIBUTES. If this icon has already got overlay set, then
                    // we don't need to update again.
                    string overlaySourceValue = $"{sourceName}.{itemType}.{iconSize}";
                    if (overlayIndex == overlayIconIndex && overlaySource == overlaySourceValue)
                    {
                        return;
                    }
                    // Remembered per control, so the same overlay is not redrawn on the next
                    // refresh.
                    overlayIndex = overlayIconIndex;
                    overlaySource = overlaySourceValue;
                    flag |= IndexToOverlayMask(overlayIconIndex);
                    // remove the overlay
                    iconIndex &= 0xFFFFFF;
                }

                // Without overlays the key holds the extension, not the full name, so all items
                // with the same extension, type, size and overlay share one cached image. With
                // overlays the full name is used, as the real item's own icon is queried.
                string key = $"{(showOverlay ? sourceName : extension)}.{itemType}.{iconSize}.{overlayIconIndex}";
                ImageSource image = ImageSourceCache.GetImageSource(key);
                if (null != image)
                {
                    SetSource(image, iconSize);
                    return;
                }

                if (iImageList.GetIcon(iconIndex, flag, out pOverlayIcon) != 0 || pOverlayIcon == IntPtr.Zero)
                {
                    return;
                }
                // The bitmap copies the icon's pixels, so the HICON can be destroyed in the
                // finally block afterwards.
                image = Imaging.CreateBitmapSourceFromHIcon(pOverlayIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                SetSource(ImageSourceCache.AddImageSource(key, image), iconSize);
            }
            finally
            {
                // An hIcon is only requested when SHGFI_ICON is set, which happens only in overlay
                // mode.
                if (showOverlay == true)
                {
                    if (shellFileInfo?.hIcon != IntPtr.Zero)
                    {
                        Shared.Native.User32.NativeMethods.DestroyIcon(shellFileInfo.hIcon);
                    }
                }
                if (pOverlayIcon != IntPtr.Zero)
                {
                    Shared.Native.User32.NativeMethods.DestroyIcon(pOverlayIcon);
                }
            }
        }

        /// <summary>
        /// Sets the source.
        ///
        /// The image is scaled with a layout transform that divides out the device scaling of the
        /// presentation source, so that it is rendered at its pixel size on any resolution.
        /// Medium large icons are additionally drawn at half size.
        /// </summary>
        /// <param name="img">The img.</param>
        /// <param name="iconSize">Size of the icon.</param>
        private void SetSource(ImageSource img, IconSizeType iconSize)
        {
            // Before the control is attached to a window there is no presentation source, and the
            // image is not set at all.
            PresentationSource source = PresentationSource.FromVisual(this);

            if (source == null || source.CompositionTarget == null)
            {
                return;
            }

            // M11 and M22 are the DPI scale factors, for example 1.5 at 144 DPI. Dividing by them
            // makes one image pixel map to one device pixel.
            Matrix m = source.CompositionTarget.TransformToDevice;

            // A MediumLarge icon at 150% DPI gets a scale of 0.5 / 1.5, about 0.333, in each
            // direction.
            double xScale = xScale = iconSize == IconSizeType.MediumLarge ? 0.5 : 1.0;
            ScaleTransform scale = new ScaleTransform(xScale / m.M11, xScale / m.M22);
            // We set the ScaleTransform performance critical properties here.
            if (scale.CanFreeze)
            {
                // A frozen transform cannot be changed later, and WPF can skip change tracking for
                // it.
                scale.Freeze();
            }

            this.LayoutTransform = scale;
            this.Source = img;
        }

        /// <summary>
        /// Convert an index into an index mask
        /// </summary>
        /// <param name="overlayIconIndex">The index to convert</param>
        /// <returns>An index flag</returns>
        private ImageListDrawFlags IndexToOverlayMask(int overlayIconIndex)
        {
            // Overlay indices occupy bits 8 to 11 of the draw flags, so overlay 2 becomes 0x200.
            return (ImageListDrawFlags)(uint)(overlayIconIndex << 8);
        }

        /// <summary>
        /// The identifier for the SourceName dependency property
        /// </summary>
        public static readonly DependencyProperty SourceNameProperty = DependencyProperty.Register(
            "SourceName",
            typeof(string),
            typeof(ShellIcon),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(ShellIcon.OnSourceNamePropertyChanged)));

        /// <summary>
        /// The identifier for the Type dependency property
        /// </summary>
        public static readonly DependencyProperty ItemTypeProperty = DependencyProperty.Register(
            "ItemType",
            typeof(ItemIdentifier.ItemType),
            typeof(ShellIcon),
            new FrameworkPropertyMetadata(ItemIdentifier.ItemType.File, new PropertyChangedCallback(ShellIcon.OnItemTypePropertyChanged)));

        /// <summary>
        /// The identifier for the Size dependency property
        /// </summary>
        public static readonly DependencyProperty IconSizeProperty = DependencyProperty.Register(
            "IconSize",
            typeof(IconSizeType),
            typeof(ShellIcon),
            new FrameworkPropertyMetadata(IconSizeType.Medium, new PropertyChangedCallback(ShellIcon.OnIconSizePropertyChanged)));

        /// <summary>
        /// The identifier for the ShowOverlayIcon dependency property
        /// </summary>
        public static readonly DependencyProperty ShowOverlayIconProperty = DependencyProperty.Register(
            "ShowOverlayIcon",
            typeof(bool),
            typeof(ShellIcon),
            new FrameworkPropertyMetadata(false, new PropertyChangedCallback(ShellIcon.OnShowOverlayIconPropertyChanged)));

        /// <summary>
        /// The different sizes that this class supports retrieving from the shell
        /// </summary>
        public enum IconSizeType
        {
            /// <summary>
            /// Small icon size
            /// </summary>
            Small = 0,

            /// <summary>
            /// Extra small icon size
            /// </summary>
            ExtraSmall = 1,

            /// <summary>
            /// Medium icon size
            /// </summary>
            Medium = 2,

            /// <summary>
            /// Medium large icon size
            /// </summary>
            MediumLarge = 4,

            /// <summary>
            /// Large icon size
            /// </summary>
            Large = 5,
        }
    }
}
