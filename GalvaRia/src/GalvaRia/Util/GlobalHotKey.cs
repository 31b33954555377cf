/*
 * Registers Ctrl+Alt+Shift+B as a system-wide hot key on the main window's handle and toggles the
 * window when it is pressed: it is hidden if active and shown otherwise. Presses arrive as
 * WM_HOTKEY messages read through the thread's ComponentDispatcher preprocessing hook, which is
 * attached only when registration succeeds. The main window's Closing event unregisters the key
 * and detaches the hook.
 */
using GalvaRia.UI;
using Shared.Native.User32;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Utilities;
using Logging = Utilities.Logging;

namespace GalvaRia.Util
{
    class GlobalHotKey
    {
        /// <summary>
        /// Win32 message posted when a registered hot key is pressed.
        /// </summary>
        private const int WM_HOTKEY = 0x0312;

        public static void SetUpGlobalHotKey()
        {
            Logging.Info(
                "GlobalHotKey.SetUpGlobalHotKey",
                "");

            // Does nothing when there is no application or main window yet.
            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow != null)
            {
                var handle = new WindowInteropHelper(mainWindow).Handle;

                Logging.Info(
                    "GlobalHotKey.UnRegisterFocusUIHotKey",
                    "Registering");

                var vk = (uint)KeyInterop.VirtualKeyFromKey(Key.B);

                // Id 0 identifies this hot key, and UnRegisterFocusUIHotKey releases the same id.
                if (NativeMethods.RegisterHotKey(
                    handle,
                    0,
                    KeyModifier.MOD_ALT | KeyModifier.MOD_CONTROL | KeyModifier.MOD_SHIFT,
                    vk))
                {
                    Logging.Info(
                        "GlobalHotKey.UnRegisterFocusUIHotKey",
                        "Registered");

                    ComponentDispatcher.ThreadPreprocessMessage += ComponentDispatcher_ThreadPreprocessMessage;
                }

                // Removing before adding keeps repeated setup calls from attaching the Closing
                // handler twice; the handler is attached even if registration failed.
                mainWindow.Closing -= UnRegisterFocusUIHotKey;
                mainWindow.Closing += UnRegisterFocusUIHotKey;
            }
        }

        private static void UnRegisterFocusUIHotKey(object sender, CancelEventArgs e)
        {
            Logging.Info(
                "GlobalHotKey.UnRegisterFocusUIHotKey",
                "");

            // Acts only for a MainWindow sender, and detaches the hook before the key is released.
            if (sender is MainWindow window)
            {
                var handle = new WindowInteropHelper(window).Handle;
                Logging.Info(
                    "GlobalHotKey.UnRegisterFocusUIHotKey",
                    "Unregistering");

                ComponentDispatcher.ThreadPreprocessMessage -= ComponentDispatcher_ThreadPreprocessMessage;
                if (NativeMethods.UnregisterHotKey(handle, 0))
                {
                    Logging.Info(
                        "GlobalHotKey.UnRegisterFocusUIHotKey",
                        "Unregistered");
                }
            }
        }

        private static void ComponentDispatcher_ThreadPreprocessMessage(ref MSG msg, ref bool handled)
        {
            // Skips messages another hook already handled; handled is left false, so the message
            // continues through normal dispatch.
            if (!handled && msg.message == WM_HOTKEY)
            {
                if (Application.Current?.MainWindow is MainWindow mainWindow)
                {
                    if (mainWindow.IsActive)
                    {
                        mainWindow.HideUI();
                    }
                    else
                    {
                        mainWindow.ShowUI(true);
                    }
                }
            }
        }
    }
}
