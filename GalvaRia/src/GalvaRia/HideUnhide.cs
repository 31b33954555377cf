namespace GalvaRia
{
    using System;
    using GalvaRia.UI;
    using Shared;

    /// <summary>
    /// The Hide/Unhide object to manage the Hide/Unhide workflow
    /// </summary>
    internal sealed class HideUnhide : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HideUnhide" /> class.
        /// </summary>
        internal HideUnhide()
        {
        }

        /// <summary>
        /// Open the hide/unhide setting.
        /// </summary>
        internal void Show()
        {
            // Showing only when inactive avoids reopening a dashboard that is already up.
            if (!SingletonDialog<HideUnhideDashboard>.Active)
            {
                SingletonDialog<HideUnhideDashboard>.Show();
            }
        }

        /// <summary>
        /// Holds no resources; the empty Dispose only satisfies IDisposable.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
