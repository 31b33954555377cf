/*
 * Keeps one shared instance per dialog type. Dialog creates it lazily and clears the static
 * reference when that window closes, so the next call builds a fresh window. Show also passes the
 * instance to ForceForeground(true). Each generic instantiation has its own static field.
 */
using System.Windows;
using Shared.UI;

namespace GalvaRia.UI
{
    /// <summary>
    /// Template for singleton dialog classes.
    /// </summary>
    /// <typeparam name="DIALOG">Dialog class.</typeparam>
    /// <UsedImplicitly/>
    internal static class SingletonDialog<DIALOG> where DIALOG : PopupDialog, new()
    {
        static DIALOG dialog;

        internal static bool Active => dialog != null;

        internal static DIALOG Dialog()
        {
            if (dialog == null)
            {
                dialog = new DIALOG();
                // Clearing here matters because a closed WPF window cannot be shown again.
                dialog.Closed += (s, e) => { dialog = null; };
            }
            return dialog;
        }

        internal static DIALOG Show()
        {
            DIALOG dlg = Dialog();
            dlg.ForceForeground(true);
            return dlg;
        }

        internal static void Close()
        {
            ((Window)dialog)?.Close();
            dialog = null;
        }
    }
}
