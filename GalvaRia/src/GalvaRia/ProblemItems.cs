/*
 * Relays problem-item count changes from IPC to subscribers through a two-second debounce and
 * keeps the latest count. It also opens the problem-items dialog, choosing the new or the old one
 * by an engine feature flag. The constructor takes over the IPC callback, so the most recently
 * created instance receives updates.
 */
using System;
using System.ServiceProcess;
using Shared;
using GalvaRia.Model;
using GalvaRia.UI;

namespace GalvaRia
{
    public sealed class ProblemItems : IDisposable
    {
        internal Type? StaticProperty { set; get; } = null;

        internal delegate void CountChangedEvent(ProblemItemCount count);
        internal event CountChangedEvent? CountChanged;

        private static readonly TimeSpan ProblemItemDelayTimeSpan = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Dispose disposes this timer and sets the field to null.
        /// </summary>
        private DebounceTimer? problemItemTimer = new DebounceTimer(ProblemItemDelayTimeSpan);

        internal ProblemItemCount Count { get; private set; } = new(0, 0);

        internal ProblemItems()
        {
            IPC.ProblemItemsChangedCallback = ProblemItemsChangedCallback;
        }

        public void Dispose()
        {
            if (problemItemTimer != null)
            {
                problemItemTimer.Dispose();
                problemItemTimer = null;
            }
        }

        internal void Show()
        {
            // A null feature set counts as the flag being off, so the old dialog is used.
            if (EngineFeatures.Features?.ImproveUploadFailureExperienceEnabled is true)
            {
                // The dialog is bound to this instance only when it is not already active, so an
                // open dialog keeps its existing binding.
                if (!SingletonDialog<ProblemItemsDlg>.Active)
                {
                    SingletonDialog<ProblemItemsDlg>.Dialog().MonitorProblemItems(this);
                }
                SingletonDialog<ProblemItemsDlg>.Show();
            }
            else
            {
                if (!SingletonDialog<OldProblemItemsDlg>.Active)
                {
                    SingletonDialog<OldProblemItemsDlg>.Dialog().MonitorProblemItems(this);
                }
                SingletonDialog<OldProblemItemsDlg>.Show();
            }
        }

        private void ProblemItemsChangedCallback(ProblemItemCount count)
        {
            Logger.Info($"count: {count}");

            // Count is assigned inside the debounced action, right before the event is raised with
            // it.
            problemItemTimer.DispatchStart(() =>
            {
                CountChanged.Invoke(Count = count);
            });
        }
    }
}
