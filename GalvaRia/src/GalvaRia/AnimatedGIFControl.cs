/*
 * Plays an animated GIF inside a WPF image. System.Drawing.ImageAnimator advances the frames of a
 * GDI+ bitmap, and on each frame change the current frame is converted into a WPF BitmapSource
 * that becomes Source. Setting GifName loads a bitmap for the current DPI, disposes the previous
 * one and starts animation if the control is visible. Unload, visibility and DPI-scale changes
 * stop, start or reload the animation. Frame notifications arrive from the animator's own thread
 * and are posted to the Dispatcher before Source is touched. GifScale and the asset scale recorded
 * at load time together decide how the frame is scaled.
 */
using Shared;
using Shared.Native.GDI32;
using Shared.UI;
using System;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TransformedBitmap = System.Windows.Media.Imaging.TransformedBitmap;

namespace GalvaRia
{
    public class AnimatedGIFControl : DPIImage
    {
        /// <summary>
        /// Signature used to post FrameUpdatedCallback through Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void FrameUpdatedEventHandler();

        /// <summary>
        /// A change stops the animation and reloads the bitmap through OnGifNamePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty GifNameProperty = DependencyProperty.Register(
            "GifName", typeof(string), typeof(AnimatedGIFControl),
            new FrameworkPropertyMetadata(null, OnGifNamePropertyChanged));

        /// <summary>
        /// The default 0.0 leaves frames unscaled, and any value above zero turns on scaling in
        /// GetBitmapSource.
        /// </summary>
        public static readonly DependencyProperty GifScaleProperty = DependencyProperty.Register(
            "GifScale", typeof(double), typeof(AnimatedGIFControl),
            new FrameworkPropertyMetadata(0.0, OnGifScalePropertyChanged));

        /// <summary>
        /// The GDI+ bitmap being animated, owned by this control: ReplaceGifBitmap disposes it when
        /// it is swapped out.
        /// </summary>
        internal System.Drawing.Bitmap gifbmp;

        public string GifName
        {
            // The getter is private, so outside code can set the name but not read it back through
            // this property.
            private get { return (string) GetValue(GifNameProperty); }
            set { SetValue(GifNameProperty, value); }
        }

        public double GifScale
        {
            get { return (double) GetValue(GifScaleProperty); }
            set { SetValue(GifScaleProperty, value); }
        }

        public void StartAnimate()
        {
            if (gifbmp == null)
            {
                return;
            }

            // Registers the bitmap with ImageAnimator, which raises OnFrameChanged on its own
            // thread whenever a new frame is due.
            System.Drawing.ImageAnimator.Animate(gifbmp, OnFrameChanged);
        }

        public void StopAnimate()
        {
            if (this.gifbmp == null)
            {
                return;
            }

            System.Drawing.ImageAnimator.StopAnimate(this.gifbmp, OnFrameChanged);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Hooked once, at initialization, so the animation follows the control's lifetime,
            // visibility and monitor DPI.
            this.Unloaded += OnUnloaded;
            this.IsVisibleChanged += OnVisibleChanged;
            this.DpiChanged += OnDpiChanged;
        }

        private static void OnGifNamePropertyChanged(
            DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            AnimatedGIFControl c = source as AnimatedGIFControl;
            // Stops first so the animator no longer tracks the bitmap that ReplaceGifBitmap is
            // about to dispose.
            c.StopAnimate();

            string gifName = e.NewValue as string;
            if (string.IsNullOrEmpty(gifName))
            {
                c.ReplaceGifBitmap(null);
                return;
            }

            // GetGifBitmap throws when the name is not found; the old bitmap then stays in place
            // but is no longer animating.
            c.ReplaceGifBitmap(c.GetGifBitmap(gifName));

            if (c.IsVisible)
            {
                c.StartAnimate();
            }
        }

        protected void OnDpiChanged(object sender, RoutedEventArgs e)
        {
            DpiChangedEventArgs dpiChangedEventArgs = e as DpiChangedEventArgs;
            // Returns early only when both scale factors are unchanged; a different argument type
            // falls through to a full reload.
            if (dpiChangedEventArgs != null &&
                dpiChangedEventArgs.NewDpi.DpiScaleX == dpiChangedEventArgs.OldDpi.DpiScaleX &&
                dpiChangedEventArgs.NewDpi.DpiScaleY == dpiChangedEventArgs.OldDpi.DpiScaleY)
            {
                // No need to update image since neither dpi scale value has changed
                return;
            }

            this.StopAnimate();

            if (string.IsNullOrEmpty(this.GifName))
            {
                this.ReplaceGifBitmap(null);
                return;
            }

            // Reloads by name because the converter picks its asset for the new DPI; animation
            // restarts here whether or not the control is visible.
            this.ReplaceGifBitmap(this.GetGifBitmap());
            this.StartAnimate();
        }

        private static void OnGifScalePropertyChanged(
            DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            AnimatedGIFControl c = source as AnimatedGIFControl;

            if (c.gifbmp == null)
            {
                c.Source = null;
                return;
            }

            // Rebuilds Source from the current bitmap with the new scale, without reloading the
            // GIF.
            c.Source = c.GetBitmapSource();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.StopAnimate();
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the boxed IsVisible flag: becoming visible resumes the animation and
            // becoming hidden pauses it.
            if (Convert.ToBoolean(e.NewValue))
            {
                this.StartAnimate();
            }
            else
            {
                this.StopAnimate();
            }
        }

        private void OnFrameChanged(object sender, System.EventArgs e)
        {
            // Posts asynchronously, so the animator thread is not blocked while the UI thread
            // builds the next frame.
            this.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal, new FrameUpdatedEventHandler(this.FrameUpdatedCallback));
        }

        private void FrameUpdatedCallback()
        {
            if (gifbmp == null)
            {
                return;
            }

            // Moves every animated image whose frame is due onto its new frame before that frame
            // is copied out.
            System.Drawing.ImageAnimator.UpdateFrames();
            this.Source?.Freeze();
            this.Source = GetBitmapSource();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Copies the current frame into a GDI HBITMAP, wraps it as a BitmapSource and always
        /// deletes the HBITMAP in the finally block, because GetHbitmap creates a GDI object the
        /// caller must release.
        /// </summary>
        internal BitmapSource GetBitmapSource()
        {
            if (this.gifbmp == null)
            {
                return null;
            }

            IntPtr hBitmap = IntPtr.Zero;
            try
            {
                hBitmap = gifbmp.GetHbitmap();
                BitmapSource src = Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap, IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

                double scale = GifScale;
                if (scale > 0)
                {
                    DpiScale dpi = VisualTreeHelper.GetDpi(this);
                    // Adjusts for the gap between monitor DPI and the asset chosen at load:
                    // GifScale 1, DpiScaleX 1.5 and asset scale 1 give 1.5, while an asset of
                    // scale 2 gives 0.75.
                    scale *= dpi.DpiScaleX / (double)selectedAssetScale;
                    return new TransformedBitmap(src, new ScaleTransform(scale, scale));
                }
                else
                {
                    return src;
                }
            }
            finally
            {
                if (hBitmap != IntPtr.Zero)
                {
                    Shared.Native.GDI32.NativeMethods.DeleteObject(hBitmap);
                }
            }
        }

        /// <summary>
        /// Uses GifName when no name is passed, and records in selectedAssetScale the asset scale
        /// the converter picked for the current DPI.
        /// </summary>
        private System.Drawing.Bitmap GetGifBitmap(string gifname = null)
        {
            gifname = gifname ?? this.GifName;

            System.Drawing.Bitmap bitmap = NameToBitmapConverter.ConvertNameToBitmap(
                gifname, VisualTreeHelper.GetDpi(this),
                out selectedAssetScale);
            if (bitmap == null)
            {
                throw new System.InvalidOperationException(
                    $"GIF resource '{gifname}' was not found.");
            }

            return bitmap;
        }

        /// <summary>
        /// Installs the new bitmap before disposing the old one, then rebuilds Source; passing null
        /// leaves both the bitmap and Source null.
        /// </summary>
        private void ReplaceGifBitmap(System.Drawing.Bitmap next)
        {
            System.Drawing.Bitmap previous = this.gifbmp;
            this.gifbmp = next;
            previous?.Dispose();

            this.Source = this.GetBitmapSource();
        }
    }
}
