/*
 * Shows popup dialogs one at a time from a static queue, keeping at most one dialog per concrete
 * type. Each queued dialog's Closed event runs ShowNextDialog, which drops it from the queue and
 * the type map and brings up the next head.
 */
using System.Collections.Generic;
using System.Windows;

namespace Shared.UI
{
    public class PopupDialogManager
    {
        private static readonly LinkedList<PopupDialog> queue = new LinkedList<PopupDialog>();
        private static readonly Dictionary<System.Type, PopupDialog> types = new Dictionary<System.Type, PopupDialog>();

        public static void ShowOrQueueDialog(PopupDialog dlg)
        {
            Logger.Info($"Show or queue {dlg.GetType()} dialog");
            Add(dlg);

            // Only a dialog that lands in an empty queue is shown now; later ones wait for the
            // head to close.
            if (queue.Count == 1) { ShowFirstDialog(); }
        }

        public static void CloseAllDialogs()
        {
            foreach (var item in queue)
            {
                // Unhooked first so that Close does not run ShowNextDialog, which would change the
                // queue while this loop walks it.
                item.Closed -= ShowNextDialog;
                item.Close();
            }
            queue.Clear();
        }

        private static void ShowFirstDialog()
        {
            Logger.Info($"Showing {queue.First.Value.GetType()} dialog");
            queue.First.Value.ForceForeground(true);
        }

        private static void ShowNextDialog(object sender, System.EventArgs e)
        {
            var dlg = (sender as PopupDialog);
            Logger.Info($"Dialog {dlg.GetType()} closed");

            // Handle dialogs that get closed without firing Close()

            dlg.Closed -= ShowNextDialog;
            if (queue.First.Value == dlg)
            {
                queue.RemoveFirst();
                if (queue.Count > 0) { ShowFirstDialog(); }
            }
            queue.Remove(dlg);

            if (types.ContainsKey(dlg.GetType())) { types.Remove(dlg.GetType()); }
        }

        private static void Add(PopupDialog dlg)
        {
            Logger.Info($"Adding {dlg.GetType()} dialog to queue");

            if (types.ContainsKey(dlg.GetType()))
            {
                // Closing the older dialog of this type fires its Closed handler, which removes it
                // from the queue before the new one is stored.
                types[dlg.GetType()].Close();
            }
            types[dlg.GetType()] = dlg;
            dlg.Closed += ShowNextDialog;
            queue.AddLast(dlg);
        }
    }
}
