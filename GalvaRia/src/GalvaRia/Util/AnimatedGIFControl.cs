/*
 * Shows an animated System.Drawing bitmap in WPF by rebuilding a new BitmapSource each time
 * ImageAnimator reports a frame change. Setting Gif sizes the control to the bitmap's pixel size,
 * builds the first frame and starts animation if the control is visible. Visibility changes and
 * unloading start and stop the animator. Frame events are passed to the UI thread, where the
 * current frame is advanced and converted through a GDI bitmap handle that is deleted afterwards.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Drawing.Imaging;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Win32.SafeHandles;

using Utilities;
using Shared.Native.GDI32;

namespace GalvaRia.Util
{
    public class AnimatedGIFControl : DPIImage
    {
        /// <summary>
        /// The change callback runs on every assignment of Gif, including null, so the control is
        /// resized and the animation subscription is swapped.
        /// </summary>
        public static readonly DependencyProperty GifProperty =
        DependencyProperty.Register("Gif", typeof(Bitmap), typeof(AnimatedGIFControl),
        new FrameworkPropertyMetadata(null,
          new PropertyChangedCallback(OnGifPropertyChanged)));

        public Bitmap Gif
        {
            get { return this.GetValue(GifProperty) as Bitmap; }
            set { this.SetValue(GifProperty, value); }
        }

        public void StartAnimate()
        {
            ImageAnimator.Animate(this.Gif, this.OnFrameChanged);
        }

        public void StopAnimate()
        {
            ImageAnimator.StopAnimate(this.Gif, this.OnFrameChanged);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Both handlers tie animation to being on screen, so hidden or unloaded controls stop
            // receiving frame events.
            this.Unloaded += this.OnUnloaded;
            this.IsVisibleChanged += this.OnVisibleChanged;
        }

        static void OnGifPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            AnimatedGIFControl ctrl = source as AnimatedGIFControl;
            Bitmap bmp = e.NewValue as Bitmap;
            if (ctrl.IsVisible && e.OldValue is Bitmap)
                ImageAnimator.StopAnimate((Bitmap)e.OldValue, ctrl.OnFrameChanged);
            // Null clears the image and collapses the control to zero size.
            if (bmp == null)
            {
                ctrl.Width = 0.0;
                ctrl.Height = 0.0;
                ctrl.Source = null;
            }
            else
            {
                ctrl.Width = bmp.Width;
                ctrl.Height = bmp.Height;
                ctrl.Source = ctrl.GetBitmapSource();
                if (ctrl.IsVisible)
                    ctrl.StartAnimate();
            }
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            StopAnimate();
        }

        void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Convert.ToBoolean(e.NewValue))
                StartAnimate();
            else
                StopAnimate();
        }

        private delegate void FrameUpdatedEventHandler();
        void OnFrameChanged(object sender, EventArgs e)
        {
            // ImageAnimator raises frame events from its own thread, so the update is queued on
            // the control's Dispatcher before Source is touched.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new FrameUpdatedEventHandler(FrameUpdatedCallback));
        }

        void FrameUpdatedCallback()
        {
            // Advances each animated bitmap whose frame is due, before the snapshot below is
            // taken.
            ImageAnimator.UpdateFrames();

            if (Source != null)
            {
                Source.Freeze();
            }

            Source = GetBitmapSource();
            InvalidateVisual();
        }

        BitmapSource GetBitmapSource()
        {
            IntPtr handle = IntPtr.Zero;
            try
            {
                // GetHbitmap creates a GDI bitmap for the current frame, and the finally block
                // deletes it even if the conversion throws.
                handle = Gif.GetHbitmap();
                return Imaging.CreateBitmapSourceFromHBitmap(
                    handle, IntPtr.Zero, Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                if (handle != IntPtr.Zero)
                {
                    NativeMethods.DeleteObject(handle);
                }
            }
        }
    }
}
