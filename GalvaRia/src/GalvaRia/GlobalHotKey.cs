/*
 * Registers one system-wide hotkey on the main window, using a key and modifiers read from
 * per-user registry values. Without stored values the key is B and the modifiers are
 * Ctrl+Alt+Shift. When the WM_HOTKEY message reaches the thread's message preprocessing, the main
 * window's UI is hidden if visible and shown otherwise. Registration uses hotkey id 0 and is
 * undone when the main window closes.
 */
using System.Windows.Input;

namespace GalvaRia
{
    using GalvaRia.UI;
    using Shared.Native.User32;
    using Shared;
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;

    internal sealed class GlobalHotKey
    {
        /// <summary>
        /// Read once per process on first use, so later registry changes take effect only after a
        /// restart.
        /// </summary>
        private static Lazy<uint> globalHotKeyCharacter = new Lazy<uint>(() => (uint)RegistryUtils.GetCurrentUserInt("GlobalHotKeyCharacter", KeyInterop.VirtualKeyFromKey(Key.B)));
        private static Lazy<uint> globalHotKeyModifiers = new Lazy<uint>(() => (uint)RegistryUtils.GetCurrentUserInt("GlobalHotKeyModifiers", (int)(KeyModifier.MOD_CONTROL | KeyModifier.MOD_ALT | KeyModifier.MOD_SHIFT)));

        /// <summary>
        /// A stored zero for either the key or the modifiers turns the hotkey off.
        /// </summary>
        internal static bool Enabled { get { return GlobalHotKey.globalHotKeyCharacter.Value != 0 && GlobalHotKey.globalHotKeyModifiers.Value != 0; } }
        internal static Key Key { get { return KeyInterop.KeyFromVirtualKey((int)GlobalHotKey.globalHotKeyCharacter.Value); } }
        internal static bool AltKey { get { return GlobalHotKey.HasModifier(KeyModifier.MOD_ALT); } }
        internal static bool CtrlKey { get { return GlobalHotKey.HasModifier(KeyModifier.MOD_CONTROL); } }
        internal static bool ShiftKey { get { return GlobalHotKey.HasModifier(KeyModifier.MOD_SHIFT); } }
        internal static bool WindowsKey { get { return GlobalHotKey.HasModifier(KeyModifier.MOD_WIN); } }

        internal static void SetUpGlobalHotKey()
        {
            Logger.Enter();

            // Does nothing when there is no main window yet.
            Window mainWindow = System.Windows.Application.Current?.MainWindow;

            if (mainWindow != null)
            {
                var source = new WindowInteropHelper(mainWindow);
                IntPtr hWnd = source.Handle;

                if (Enabled)
                {
                    KeyModifier modifiers = KeyModifier.MOD_NONE;
                    void UpdateKeyModifier(KeyModifier modifier)
                    {
                        if (GlobalHotKey.HasModifier(modifier))
                        {
                            modifiers |= modifier;
                        }
                    }

                    uint vk = GlobalHotKey.globalHotKeyCharacter.Value;

                    // Builds the mask only from these four flags, so any other bits stored in the
                    // registry are dropped.
                    UpdateKeyModifier(KeyModifier.MOD_WIN);
                    UpdateKeyModifier(KeyModifier.MOD_ALT);
                    UpdateKeyModifier(KeyModifier.MOD_SHIFT);
                    UpdateKeyModifier(KeyModifier.MOD_CONTROL);

                    Logger.Info($"Registering with settings - key: {vk}, modifiers: {modifiers}");
                    // On failure no message hook is added, and no log line beyond the one above is
                    // written.
                    if (Shared.Native.User32.NativeMethods.RegisterHotKey(hWnd, 0, modifiers, vk))
                    {
                        Logger.Info("Registered");
                        System.Windows.Interop.ComponentDispatcher.ThreadPreprocessMessage += ComponentDispatcher_ThreadPreprocessMessage;
                    }
                }

                // Removing before adding keeps repeated setup calls from attaching the close
                // handler twice.
                mainWindow.Closed -= GlobalHotKey.UnRegisterFocusUIHotKey;
                mainWindow.Closed += GlobalHotKey.UnRegisterFocusUIHotKey;
            }
        }

        private static void UnRegisterFocusUIHotKey(object sender, EventArgs e)
        {
            Logger.Enter();

            // Acts only for a MainWindow sender; it unregisters id 0 even when registration was
            // disabled or failed, and logs a warning if that fails.
            if (sender is MainWindow w)
            {
                var source = new WindowInteropHelper(w);
                IntPtr hWnd = source.Handle;

                Logger.Info("Unregistering");
                System.Windows.Interop.ComponentDispatcher.ThreadPreprocessMessage -= ComponentDispatcher_ThreadPreprocessMessage;
                if (!Shared.Native.User32.NativeMethods.UnregisterHotKey(hWnd, 0))
                {
                    Logger.Warning($"Failed to unregister - err: {Marshal.GetLastWin32Error()}");
                }
                else
                {
                    Logger.Info("Unregistered");
                }
            }
        }

        private static void ComponentDispatcher_ThreadPreprocessMessage(ref System.Windows.Interop.MSG msg, ref bool handled)
        {
            // Skips messages already handled elsewhere, and does not mark WM_HOTKEY as handled
            // itself.
            if (!handled)
            {
                if (msg.message == NativeMethods.WM_HOTKEY)
                {
                    if (System.Windows.Application.Current?.MainWindow is MainWindow mainWindow)
                    {
                        if (mainWindow.IsVisible)
                        {
                            mainWindow.HideUI();
                        }
                        else
                        {
                            mainWindow.ShowUI(MainWindow.ShowReason.HotKey);
                        }
                    }
                }
            }
        }

        private static bool HasModifier(KeyModifier modifier)
        {
            // True only when every bit of the given flag is set in the stored modifiers.
            return (GlobalHotKey.globalHotKeyModifiers.Value & (uint)modifier) == (uint)modifier;
        }
    }
}
