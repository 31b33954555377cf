/*
 * Backs the discoverability popup with a three-page carousel of tip texts and image names,
 * advanced by a four-second DispatcherTimer on the application dispatcher. Setting Page raises
 * notifications for Page, DescriptionText and ImageSourceName and restarts the timer, so a chosen
 * page stays at least four seconds. The timer tick advances the backing field directly and raises
 * the same notifications without restarting. Tooth reads the taskbar edge afresh on every get and
 * maps it to the side the popup's tooth faces. The close command closes the dialog passed as its
 * parameter.
 */
using Shared;
using Shared.Native;
using Shared.UI;
using System;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using AppBarEdge = Shared.Native.Shell32.AppBarEdge;

namespace GalvaRia.UI
{
    /// <summary>
    /// CarouselTicker cycles through these in declared order and wraps from ViewProgress back to
    /// EasyAccess.
    /// </summary>
    internal enum DiscoverabilityPage { EasyAccess, Search, ViewProgress }

    /// <summary>
    /// This class acts as the ViewModel in the MVVM design pattern for DiscoverabilityDlg.
    /// </summary>
    internal class DiscoverabilityDlgViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Each value corresponds one-to-one to an AppBarEdge value in the Tooth getter.
        /// </summary>
        public enum ToothMode
        {
            Left,
            Top,
            Right,
            Bottom,
        }

        /// <summary>
        /// Created once in the constructor; the Page setter stops and restarts it.
        /// </summary>
        private readonly DispatcherTimer dispatcherTimer;
        private DiscoverabilityPage page;

        internal DiscoverabilityDlgViewModel()
        {
            // The field's default is EasyAccess, so this assignment returns early in the setter
            // before touching the timer. Assigning any other page here would reach
            // dispatcherTimer.Stop before the timer exists.
            Page = DiscoverabilityPage.EasyAccess;
            CloseDialogCommand = new BasicCommand(OnCloseCommand);

            // The timer is bound to the application's UI dispatcher, so CarouselTicker's change
            // notifications are raised on the UI thread.
            dispatcherTimer = new DispatcherTimer(
                TimeSpan.FromSeconds(4),
                DispatcherPriority.Normal,
                (s, e) =>
                {
                    CarouselTicker();
                },
                System.Windows.Application.Current.Dispatcher);
            dispatcherTimer.Start();
        }

        /// <summary>
        /// Close dialog command.
        /// </summary>
        public BasicCommand CloseDialogCommand
        {
            get; 
        }

        /// <summary>
        /// Current page for Discoverability Dialog.
        /// </summary>
        public DiscoverabilityPage Page
        {
            get
            {
                return page;
            }
            set
            {
                // When off-timer comes, other keys are not required to notify.
                if (page == value)
                {
                    return;
                }
                Logger.Info($"value: {value}");
                page = value;
                // DescriptionText and ImageSourceName are derived from page, so both must be
                // re-announced along with Page.
                OnPropertyChanged("Page");
                OnPropertyChanged("DescriptionText");
                OnPropertyChanged("ImageSourceName");
                // stops and starts to wait 4 seconds at least to show page. 
                dispatcherTimer.Stop();
                // For example, selecting Search three seconds after a tick moves the next
                // automatic advance to four seconds after the selection.
                dispatcherTimer.Start();
            }
        }

        /// <summary>
        /// <see cref="DiscoverabilityPage.EasyAccess"/>
        /// </summary>
        public string EasyAccessText
        {
            get
            {
                // Inserts the product name into the resource text via SafeFormat.
                return StringUtils.SafeFormat(Properties.Resources.DiscoverabilityDlgEasyAccessText, Properties.Resources.ProductName);
            }
        }

        /// <summary>
        /// <see cref="DiscoverabilityPage.Search"/>
        /// </summary>
        public string SearchText
        {
            get
            {
                return Properties.Resources.DiscoverabilityDlgSearchText;
            }
        }

        /// <summary>
        /// <see cref="DiscoverabilityPage.ViewProgress"/>
        /// </summary>
        public string ViewProgressText
        {
            get
            {
                return Properties.Resources.DiscoverabilityDlgViewProgressText;
            }
        }

        /// <summary>
        /// Text to indicate what information user tips.
        /// </summary>
        public string DescriptionText
        {
            get
            {
                switch (page)
                {
                    case DiscoverabilityPage.EasyAccess:
                        return EasyAccessText;
                    case DiscoverabilityPage.Search:
                        return SearchText;
                    case DiscoverabilityPage.ViewProgress:
                        return ViewProgressText;
                    default:
                        // A value outside the three pages yields empty text rather than an
                        // exception.
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Indicates image source matching Page member.
        /// </summary>
        public string ImageSourceName
        {
            get
            {
                switch (page)
                {
                    case DiscoverabilityPage.EasyAccess:
                        return "DiscoverEasyAccess";
                    case DiscoverabilityPage.Search:
                        return "DiscoverSearch";
                    case DiscoverabilityPage.ViewProgress:
                        return "DiscoverViewProgress";
                    default:
                        // Same fallback as DescriptionText: an unknown page yields an empty name.
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Indicates the customized dialog to meet the taskbar position.
        /// </summary>
        public ToothMode Tooth
        {
            get
            {
                // Queried on every read and never cached; this class raises no change notification
                // for Tooth, so a later taskbar move shows only if the binding re-reads.
                var result = TaskbarHelper.GetTaskbarPosition(out _);
                switch (result)
                {
                    case AppBarEdge.ABE_LEFT:
                        return ToothMode.Left;
                    case AppBarEdge.ABE_TOP:
                        return ToothMode.Top;
                    case AppBarEdge.ABE_RIGHT:
                        return ToothMode.Right;
                    case AppBarEdge.ABE_BOTTOM:
                        return ToothMode.Bottom;
                    default:
                        Logger.Error($"Bad enum - value: {result}");
                        // Unlike SetPosition, which ignores an unknown edge, this getter throws.
                        throw new InvalidEnumArgumentException();
                }
            }
        }

        /// <summary>
        /// Close Notification Dialog
        /// </summary>
        /// <param name="parameter"></param>
        private void OnCloseCommand(object parameter)
        {
            // The parameter must be the DiscoverabilityDlg itself; the command passes it to an
            // as-cast and closes it.
            Logger.Enter();
            (parameter as DiscoverabilityDlg).Close();
        }


        /// <summary>
        /// Changes Pages for each 4 seconds
        /// </summary>
        private void CarouselTicker()
        {
            // Starting from EasyAccess means an unrecognised page resets the carousel to the first
            // page.
            DiscoverabilityPage newPage = DiscoverabilityPage.EasyAccess;
            switch (page)
            {
                case DiscoverabilityPage.EasyAccess:
                    newPage = DiscoverabilityPage.Search;
                    break;
                case DiscoverabilityPage.Search:
                    newPage = DiscoverabilityPage.ViewProgress;
                    break;
                case DiscoverabilityPage.ViewProgress:
                    newPage = DiscoverabilityPage.EasyAccess;
                    break;
                default:
                    break;
            }
            // Writing the field directly bypasses the Page setter, so the timer is not restarted
            // and the regular four-second cadence holds.
            page = newPage;
            OnPropertyChanged("Page");
            OnPropertyChanged("DescriptionText");
            OnPropertyChanged("ImageSourceName");
        }
    }
}
