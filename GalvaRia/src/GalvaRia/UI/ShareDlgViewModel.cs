/*
 * Holds the bindable values for a share dialog. These are settable item, action and token strings
 * that default to empty, a token expiry in seconds, and read-only language code and title values
 * taken from L10N and the product name resource.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Shared;
using Shared.UI;
using Timer = System.Timers.Timer;

namespace GalvaRia.UI
{
    internal class ShareDlgViewModel : NotifyPropertyChangedBase
    {
        public string UniqueItemId { get; set; } = string.Empty;
        public string ItemType { get; set; } = string.Empty;
        public string Action { get; set; } = string.Empty;
        public string Token { get; set; } = string.Empty;

        /// <summary>
        /// Read once when the view model is created; later changes to L10N.CurrentLanguageCode are
        /// not picked up.
        /// </summary>
        public string LanguageCode { get; } = L10N.CurrentLanguageCode;

        internal ShareDlgViewModel()
        {
        }

        public string TitleText => Properties.Resources.ProductName;

        public int TokenExpiryInSeconds { get; set; }

    }
}
