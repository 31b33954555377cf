/*
 * Shows prompt dialogs one at a time in the order they arrive. Show appends an entry to a list,
 * ShowNextModal opens a PromptDlg for the head entry when none is open, and that dialog's Closed
 * handler removes the head, passes the result to the entry's callback and opens the next one. The
 * nullable open flag has three values: null means never opened, true means open and false means
 * closed. After Close the queue never reopens, so Show returns false from then on. While it is
 * open, an action registered with the closures manager closes it on the UI dispatcher.
 */
using Shared;
using Shared.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using GalvaRia.Model;

namespace GalvaRia.UI
{
    internal class PromptQueue
    {
        /// <summary>
        /// Receives the result of a prompt once its dialog has closed.
        /// </summary>
        internal delegate void PromptResultReceivedDelegate(PromptDlg.PromptResult result);

        /// <summary>
        /// Copies the display settings of the caller's PromptInfo and adds the dedupe key, result
        /// callback and request id used by the queue.
        /// </summary>
        private class PromptQueueInfo : PromptDlg.PromptInfo
        {
            internal PromptQueueInfo(PromptDlg.PromptInfo baseInfo, string dedupeId, PromptResultReceivedDelegate promptResultReceivedCallback, int? requestId)
            {
                Message = baseInfo.Message;
                Title = baseInfo.Title;
                Header = baseInfo.Header;
                Button1 = baseInfo.Button1;
                Button2 = baseInfo.Button2;
                DefaultButton = baseInfo.DefaultButton;
                CheckBox1 = baseInfo.CheckBox1;
                CheckBox2 = baseInfo.CheckBox2;
                Reset = baseInfo.Reset;
                HideSystemMenu = baseInfo.HideSystemMenu;
                LinkClickHandler = baseInfo.LinkClickHandler;
                StayOnTop = baseInfo.StayOnTop;

                DedupeId = dedupeId;
                PromptResultReceivedCallback = promptResultReceivedCallback;
                RequestId = requestId;
            }
            internal string DedupeId { get; set; }
            internal PromptResultReceivedDelegate PromptResultReceivedCallback { get; }
            internal int? RequestId { get; set; }
        }

        /// <summary>
        /// Non-null only while a dialog exists for promptQueue[0], so the head of the list is
        /// always the prompt on screen.
        /// </summary>
        private PromptDlg promptDlg = null;
        private readonly List<PromptQueueInfo> promptQueue = new List<PromptQueueInfo>();
        private bool? promptQueueOpen = null;
        private readonly Action closureAction;

        internal int Count { get { return promptQueue.Count; } }

        public PromptQueue()
        {
            // Kept in a field so that the same delegate instance can later be unregistered; Close
            // is marshalled to the UI thread with a synchronous Invoke.
            closureAction = (Action)(() =>
                System.Windows.Application.Current.Dispatcher.Invoke(() => Close())
            );
        }

        internal bool Open()
        {
            // Registers only on the first call; after Close the stored false is returned, so a
            // closed queue stays closed.
            if (!promptQueueOpen.HasValue)
            {
                GalvaRiaClosuresManagerSingleton.GetInstance().RegisterAction(closureAction);
                promptQueueOpen = true;
            }
            return promptQueueOpen.Value;
        }

        internal void Close()
        {
            // Does nothing if the queue was never opened or is already closed, so repeated calls
            // are harmless.
            if (!promptQueueOpen.HasValue || !promptQueueOpen.Value)
            {
                return;
            }

            promptQueueOpen = false;
            GalvaRiaClosuresManagerSingleton.GetInstance().UnregisterAction(closureAction);
            // The list is cleared before the dialog is closed, so the Closed handler finds it
            // empty and skips RemoveAt, still calls the head's callback, and then finds nothing
            // left to show.
            promptQueue.Clear();

            promptDlg?.Close();
        }

        /// <summary>
        /// Acts only on the first entry with a matching request id. At index 0 it closes the open
        /// dialog, and the Closed handler removes the entry and calls its callback. At any later
        /// index the entry is removed directly and its callback is never called; for example, a
        /// match at i = 2 just disappears.
        /// </summary>
        internal void DiscardById(int requestId)
        {
            for (int i = 0; i < promptQueue.Count; ++i)
            {
                if (promptQueue[i].RequestId == requestId)
                {
                    // The operation name is the DedupeId text before its first colon, so "sync:42"
                    // gives "sync"; a null DedupeId gives "Unknown".
                    var operationName = promptQueue[i].DedupeId?.Split(':')[0] ?? "Unknown";
                    var dimensions = new Dictionary<string, string>() {
                        { "numeric_value", i.ToString() },
                        { "operation_name", operationName }
                    };
                    if (i == 0)
                    {
                        promptDlg?.Close();
                    }
                    else
                    {
                        promptQueue.RemoveAt(i);
                    }
                    IPC.SendMetric("PromptQueue", "PROMPT_CANCELED", MetricType.Count, 1, dimensions);
                    Logger.Info($"Prompt {operationName} canceled at position {i} in queue, request_id: {requestId}");
                    return;
                }
            }
        }

        internal bool Show(PromptDlg.PromptInfo promptInfo, string dedupeId = null, PromptResultReceivedDelegate promptResultReceivedCallback = null, int? requestId = null)
        {
            if (!Open())
            {
                return false;
            }
            // Deduplication applies only to non-empty ids and checks every entry, including the
            // one being shown, so a duplicate is rejected and its callback is never called.
            if (!string.IsNullOrEmpty(dedupeId))
            {
                foreach (var item in promptQueue)
                {
                    if (item.DedupeId == dedupeId)
                    {
                        return false;
                    }
                }
            }
            var promptQueueInfo = new PromptQueueInfo(promptInfo, dedupeId, promptResultReceivedCallback, requestId);
            promptQueue.Add(promptQueueInfo);

            ShowNextModal();
            return true;
        }

        /// <summary>
        /// Does nothing while a dialog is open; each Closed handler calls this again, which moves
        /// the queue forward one entry at a time.
        /// </summary>
        private void ShowNextModal()
        {
            if (promptQueue.Count > 0 && promptDlg == null)
            {
                PromptQueueInfo promptQueueInfo = promptQueue[0];
                promptDlg = new PromptDlg(promptQueueInfo);
                promptDlg.Closed += (s, e) =>
                {
                    // The result is read before promptDlg is cleared, because the field is the
                    // only reference to the closed dialog.
                    var result = promptDlg.Result;
                    promptDlg = null;
                    // The list can already be empty if Close cleared it, so the guard avoids
                    // removing from an empty list.
                    if (promptQueue.Count > 0)
                    {
                        promptQueue.RemoveAt(0);
                    }
                    promptQueueInfo.PromptResultReceivedCallback?.Invoke(result);

                    ShowNextModal();
                };

                // ShowDialog blocks, so it is deferred to the dispatcher and Show can return at
                // once; the null check skips showing if the dialog was cleared before the deferred
                // call ran.
                SafeUIDispatcher.BeginInvoke(
                    (System.Action)(() =>
                    {
                        promptDlg?.ShowDialog();
                    }
                    ));
            }
        }
    }
}
