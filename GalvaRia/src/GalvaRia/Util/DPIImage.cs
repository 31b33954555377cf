/*
 * Shows an image picked by a name string at its native pixel size, undoing the display's DPI
 * scaling. Setting SourceName runs the change callback, which asks NameToBitmapConverter for an
 * image source. Once the control is loaded, a layout transform inverts the device transform.
 */
namespace GalvaRia.Util
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;

    public class DPIImage : Image
    {
        public DPIImage()
        {
            this.Loaded += this.OnLoaded;
            // The hiding properties below are get-only, so these two settings can't be reassigned
            // through a DPIImage reference.
            base.VisualBitmapScalingMode = BitmapScalingMode.HighQuality;
            base.Stretch = Stretch.None;
        }

        public new BitmapScalingMode VisualBitmapScalingMode { get { return base.VisualBitmapScalingMode; } }
        public new Stretch Stretch { get { return base.Stretch; } }

        public string SourceName
        {
            set { this.SetValue(DPIImage.SourceNameProperty, value); }
        }

        private static void OnSourceNamePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var dpiImage = source as DPIImage;
            var sourceName = e.NewValue as string;
            dpiImage.Source = NameToBitmapConverter.ConvertNameToImageSource(sourceName);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var ct = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
            // At 144 DPI the device transform is 1.5, so the scale is about 0.667 and one bitmap
            // pixel lands on one screen pixel.
            var st = new ScaleTransform(1.0 / ct.M11, 1.0 / ct.M22);
            if (st.CanFreeze)
            {
                st.Freeze();
            }

            this.LayoutTransform = st;
        }

        public static readonly DependencyProperty SourceNameProperty =
            DependencyProperty.Register("SourceName", typeof(string), typeof(DPIImage), new FrameworkPropertyMetadata(null, OnSourceNamePropertyChanged));
    }
}
