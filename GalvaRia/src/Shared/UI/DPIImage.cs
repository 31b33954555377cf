using System.Windows;
using System.Windows.Media;

namespace Shared.UI
{
    /// <summary>
    /// This image control resolves several DPI related issues.
    /// First, the assets should not be resized. Asset dimensions are defined in device independent pixels.
    /// Second, if the DPI of the device changes due to movement of the window, we have to reevalute which of the provided assets are the right ones to use.
    /// Third, at each layout phase we have to determine the scale difference between the asset and the desired layout (width + height).
    ///  There are three cases:
    ///   1. None - no size is specified and the container allocates 0x0.  DesiredSize is also 0x0 in this case.
    ///   2. One dimension is specified with StackPanel or in an InfiniteSpace (Width="100" or MinWidth="100").
    ///      The specified dimension gets the desired size and the other dimension is scaled to retain the aspect ratio.
    ///   3. Both width and height are specified.
    ///      If aspect ratio is not retained, both elements might be stretched in arbitrary ratios (which might yield strange results)
    /// </summary>
    public class DPIImage : System.Windows.Controls.Image
    {
#pragma warning disable SA1401 // Fields should be private
        // Developers should not need to set it, however they may have to obtain the chosen asset scale so we can't make it private either.
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "selectedAssetScale member needed to be passed as out param in derived class")]
        protected internal double selectedAssetScale = 1.0;
#pragma warning restore SA1401 // Fields should be private

        /// <summary>
        /// There is no getter, so bindings must target the dependency property; each change reloads
        /// the asset at the element's current DPI.
        /// </summary>
        public static readonly DependencyProperty SourceNameProperty = DependencyProperty.Register("SourceName", typeof(string), typeof(DPIImage), new FrameworkPropertyMetadata(null, OnSourceNamePropertyChanged));

        public DPIImage()
            : base()
        {
            this.Loaded += new RoutedEventHandler(OnLoadedOrDpiChanged);
            this.DpiChanged += new DpiChangedEventHandler(OnLoadedOrDpiChanged);

            // Setting the interpolation mode to the best looking scaling available
            base.VisualBitmapScalingMode = BitmapScalingMode.HighQuality;
            // Stretch is fixed to None and hidden behind a read-only member, so asset pixels are
            // never resampled by layout.
            base.Stretch = Stretch.None;
        }

        public new BitmapScalingMode VisualBitmapScalingMode => base.VisualBitmapScalingMode;

        public new Stretch Stretch => base.Stretch;

        public string SourceName
        {
            set
            {
                this.SetValue(SourceNameProperty, value);
            }
        }

        private static void OnSourceNamePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            DPIImage dpiImageControl = source as DPIImage;
            string sourceName = e.NewValue as string;

            dpiImageControl.LoadSource(sourceName, VisualTreeHelper.GetDpi(dpiImageControl));
            // Name must be a valid XAML identifier, otherwise this assignment throws.
            dpiImageControl.Name = sourceName;
        }

        private void OnLoadedOrDpiChanged(object sender, RoutedEventArgs e)
        {
            // If this event is triggered by DpiChanged event, load the asset again.
            DpiChangedEventArgs dpiArgs = e as DpiChangedEventArgs;
            if (dpiArgs != null)
            {
                // Exact comparison is fine here because both scales come from the same system
                // source.
                if (dpiArgs.NewDpi.DpiScaleX == dpiArgs.OldDpi.DpiScaleX &&
                    dpiArgs.NewDpi.DpiScaleY == dpiArgs.OldDpi.DpiScaleY)
                {
                    // If DPI value hasn't actually changed (only DPI scale percent has changed) there is nothing to do.
                    return;
                }

                string sourceName = this.GetValue(DPIImage.SourceNameProperty) as string;
                this.LoadSource(sourceName, dpiArgs.NewDpi);
            }

            // Ideally, the source should be at the expected physical resolution. This means that if the DPI of the monitor is 120 DPI (i.e. 1) it will use a 24x24 bmp.
            // However, we want it to be 32x32 device independent pixels. Consequently, we need to preserve the current physical size but double the device independent size.
            // Imagine the DPI is 192 (2x). The layout rendered at 1.5x will use the 36x36 asset and we want to double its DIP size to 72x72.
            // Consequently, we must apply a transform of 0.5x to the asset to ensure it remains the same physical size.

            PresentationSource source = PresentationSource.FromVisual(this);
            // Not yet connected to a window, for example before Loaded, so there is no device
            // transform to cancel.
            if (source == null)
            {
                return;
            }

            Matrix m = source.CompositionTarget.TransformToDevice;
            // Cancels the device scale. At 150% M11 is 1.5, giving a 0.667 scale, so an asset
            // chosen for that DPI shows one screen pixel per bitmap pixel.
            ScaleTransform dpiTransform = new ScaleTransform(1d / m.M11, 1d / m.M22);
            if (dpiTransform.CanFreeze)
            {
                // Frozen transforms are immutable and skip change tracking.
                dpiTransform.Freeze();
            }

            this.LayoutTransform = dpiTransform;
        }

        private void LoadSource(string sourceName, DpiScale dpiScale)
        {
            // selectedAssetScale records which scale variant the converter picked, for use by
            // derived classes.
            this.Source = NameToBitmapConverter.ConvertNameToImageSource(sourceName, dpiScale, out this.selectedAssetScale);
        }
    }
}
