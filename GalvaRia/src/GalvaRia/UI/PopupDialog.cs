using System.Windows;

namespace GalvaRia.UI
{
    /// <summary>
    /// Popup dialog window class - to be used for all UI dialog windows
    /// </summary>
    public class PopupDialog : Window
    {
        /// <summary>
        /// Constructor for the popup window
        /// Initializes window properties
        /// </summary>
        /// <param name="escapeHides">true = pressing the ESC key hides the window
        /// false (default) = pressing the ESC key closes the window</param>
        public PopupDialog(bool escapeHides = false)
        {
            // since custom window style windows do not automatically move to foreground
            // when made visible, this is a workaround to force the window to
            // move to foreground
            Topmost = true;
            // Topmost is released once loaded, so the dialog comes to the front on first show
            // without staying above other windows afterwards.
            Loaded += (s, e) =>
            {
                Topmost = false;
            };

            // closes or hides the window on pressing the ESC key
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    if (escapeHides)
                    {
                        // Hiding keeps this instance reusable, whereas a closed WPF window cannot
                        // be shown again.
                        Hide();
                        return;
                    }
                    Close();
                }
            };

            // moves the window to foreground if it's visibility was previously false
            // the window may NOT be visible but still in the foreground
            IsVisibleChanged += (s, e) =>
            {
                // This fires only on the hidden-to-visible transition. It passes false because the
                // window is already being shown.
                if (!(bool)e.OldValue && (bool)e.NewValue)
                {
                    ForceForeground(false);
                }
            };
        }

        /// <summary>
        /// Brings the window to the foreground, visible or not
        /// </summary>
        /// <param name="show">Makes the window visible if true</param>
        public void ForceForeground(bool show)
        {
            if (show)
            {
                Show();
            }
            // Toggling Topmost lifts the window above the others, then restores normal z-order
            // before activation.
            Topmost = true;
            Topmost = false;
            Activate();
        }

        /// <summary>
        /// Centers the window to the primary monitor's working area
        /// </summary>
        public void Center()
        {
            // ActualWidth is 0 until layout has run. With a work area 1920 wide and a window 400
            // wide, Left is 760.
            Left = (SystemParameters.WorkArea.Width - ActualWidth) / 2;
            Top = (SystemParameters.WorkArea.Height - ActualHeight) / 2;
        }
    }
}
