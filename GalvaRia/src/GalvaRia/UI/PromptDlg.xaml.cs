/*
 * A modal prompt with an optional header, two check boxes and up to three buttons; each Show
 * overload builds one, blocks in ShowDialog and returns the PromptResult that the closing button
 * filled in. Static state tracks open prompts across all instances: Loaded increments a count,
 * resets a ManualResetEvent and registers a closure action with the closures manager. Closed
 * undoes these steps and sets the event once the count reaches zero. WaitForAllPrompts can
 * therefore block until every prompt has closed, for up to 30 seconds. The closure action lets
 * that manager force a prompt shut, which sets ForcedClose.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;
using Shared;
using Shared.UI;

namespace GalvaRia.UI
{
    /// <summary>
    /// Interaction logic for PromptDlg.xaml.
    /// </summary>
    /// <UsedImplicitly/>
    public partial class PromptDlg : PopupDialog
    {
        /// <summary>
        /// Upper bound for WaitForAllPrompts; after 30 seconds it returns even if prompts are still
        /// open.
        /// </summary>
        private const double WaitForAllPromptsTimeoutInSeconds = 30.0;
        /// <summary>
        /// Created signaled, so WaitForAllPrompts returns at once if no prompt is loaded.
        /// </summary>
        private static ManualResetEvent openPromptEvent = new ManualResetEvent(true);
        /// <summary>
        /// Number of prompts that have loaded but not yet closed, shared by all instances.
        /// </summary>
        private static int openPromptCount = 0;

        /// <summary>
        /// Only copied into Result.Reset when a button is clicked; the dialog itself does nothing
        /// else with it.
        /// </summary>
        private bool reset;

        /// <summary>
        /// Fields keep their defaults (None, false) unless a button handler or the closure action
        /// sets them, so a window closed any other way reports ButtonClicked None.
        /// </summary>
        internal class PromptResult
        {
            internal enum Button
            {
                None, Button1, Button2, DefaultButton
            }

            internal Button ButtonClicked;
            internal bool CheckBox1;
            internal bool CheckBox2;
            internal bool Reset;
            internal bool Logout;
            internal bool ForcedClose; // The dialog was closed by the registered closure action
        }

        internal PromptResult Result { get; set; }

        /// <summary>
        /// Bundles the constructor arguments; it has no checked-state fields, so a prompt built
        /// from it starts with both boxes unchecked.
        /// </summary>
        internal class PromptInfo
        {
            internal string Message { get; set; }
            internal string Title { get; set; }
            internal string Header { get; set; }
            internal string CheckBox1 { get; set; }
            internal string CheckBox2 { get; set; }
            internal string Button1 { get; set; }
            internal string Button2 { get; set; }
            internal string DefaultButton { get; set; }
            internal bool Reset { get; set; }
            internal bool HideSystemMenu { get; set; }
            internal RequestNavigateEventHandler LinkClickHandler { get; set; }
            internal bool StayOnTop { get; set; }
        }

        internal PromptDlg(string message,
                           string title = null,
                           string header = null,
                           string checkBox1 = null, bool checkBox1Checked = false,
                           string checkBox2 = null, bool checkBox2Checked = false,
                           string button1 = null, string button2 = null, string defaultButton = null,
                           bool reset = false,
                           bool hideSystemMenu = false,
                           RequestNavigateEventHandler linkClickHandler = null,
                           bool stayOnTop = false) : base(escapeHides: false, hideSystemMenu: hideSystemMenu, hideTaskbarIcon: false)
        {
            Result = new PromptResult();
            InitializeComponent();

            // MessageBox is this dialog's own element, which has LinkClickHandler, MessageBody and
            // Logger members, not the WPF System.Windows.MessageBox class.
            MessageBox.LinkClickHandler = linkClickHandler;

            this.reset = reset;

            MessageBox.Logger = (s) => Shared.Logger.Info(s);

            // A null title falls back to the product name; the other texts fall back to empty
            // strings.
            Title = title ?? GalvaRia.Properties.Resources.ProductName;
            Header = header ?? String.Empty;
            Message = message ?? String.Empty;
            CheckBox1.Content = checkBox1 ?? String.Empty;
            CheckBox1.IsChecked = checkBox1Checked;
            CheckBox2.Content = checkBox2 ?? String.Empty;
            CheckBox2.IsChecked = checkBox2Checked;
            // Only when all three labels are null does DefaultButton get the OK text. For example,
            // button1 "Yes" with the rest null gives Button1 "Yes" and an empty DefaultButton,
            // with no OK.
            if (button1 == null && button2 == null && defaultButton == null)
            {
                Button1.Content = String.Empty;
                Button2.Content = String.Empty;
                DefaultButton.Content = GalvaRia.Properties.Resources.OKButton; // Provide a default of OK
            }
            else
            {
                Button1.Content = button1 ?? String.Empty;
                Button2.Content = button2 ?? String.Empty;
                DefaultButton.Content = defaultButton ?? String.Empty;
            }

            // The window is topmost only for DisableTopmostDelay (5 seconds); the one-shot timer
            // then clears Topmost and activates the window, and the Closed handler stops the timer
            // if the prompt closes first.
            if (stayOnTop)
            {
                Topmost = true;
                topmostTimer = Shared.TimerUtils.OneShotDispatchTimer(DisableTopmostDelay, () =>
                {
                    Topmost = false;
                    Activate();
                });
            }

            Loaded += (s, e) => Logger.Info("Loaded");
            Closed += (s, e) => Logger.Info("Closed");

            // Dispatcher.Invoke lets the manager call this from any thread. ForcedClose is set
            // before Close, so the caller sees it once ShowDialog returns.
            System.Action closureAction = () =>
            {
                this.Dispatcher.Invoke((System.Action)(() =>
                {
                    Result.ForcedClose = true;
                    Close();
                }));
            };

            Loaded += (s, e) =>
            {
                ++openPromptCount;
                Logger.Info($"Loaded - inc count: {openPromptCount}");
                openPromptEvent.Reset();
                GalvaRiaClosuresManagerSingleton.GetInstance().RegisterAction(closureAction);
            };
            Closed += (s, e) =>
            {
                --openPromptCount;
                Logger.Info($"Closed - dec count: {openPromptCount}");
                GalvaRiaClosuresManagerSingleton.GetInstance().UnregisterAction(closureAction);
                // Uses <= 0 rather than == 0, so the event is still set if the count ever drops
                // below zero.
                if (openPromptCount <= 0)
                {
                    openPromptEvent.Set();
                }

                topmostTimer?.Stop();
            };
        }

        /// <summary>
        /// Both check boxes always start unchecked on this path.
        /// </summary>
        internal PromptDlg(PromptInfo promptInfo) : this(promptInfo.Message,
                                                         promptInfo.Title,
                                                         header: promptInfo.Header,
                                                         checkBox1: promptInfo.CheckBox1,
                                                         checkBox1Checked: false,
                                                         checkBox2: promptInfo.CheckBox2,
                                                         checkBox2Checked: false,
                                                         button1: promptInfo.Button1,
                                                         button2: promptInfo.Button2,
                                                         defaultButton: promptInfo.DefaultButton,
                                                         reset: promptInfo.Reset,
                                                         hideSystemMenu: promptInfo.HideSystemMenu,
                                                         linkClickHandler: promptInfo.LinkClickHandler,
                                                         stayOnTop: promptInfo.StayOnTop)
        { }

        internal static string ErrorTitle => StringUtils.SafeFormat(GalvaRia.Properties.Resources.ErrorDlgTitle, GalvaRia.Properties.Resources.ProductName);

        internal string Header { set { HeaderText.Text = value; } }
        internal string Message { set { MessageBox.MessageBody = value; } }

        /// <summary>
        /// Unlike the constructor, hideSystemMenu comes before reset here, so callers passing
        /// arguments by position must follow this order.
        /// </summary>
        internal static PromptResult Show(string message,
                                          string title = null,
                                          string header = null,
                                          string checkBox1 = null, bool checkBox1Checked = false,
                                          string checkBox2 = null, bool checkBox2Checked = false,
                                          string button1 = null, string button2 = null, string defaultButton = null,
                                          bool hideSystemMenu = false,
                                          bool reset = false,
                                          RequestNavigateEventHandler linkClickHandler = null,
                                          bool stayOnTop = false)
        {
            PromptDlg promptDlg = new PromptDlg(message, title, header, checkBox1, checkBox1Checked, checkBox2, checkBox2Checked, button1, button2, defaultButton, reset, hideSystemMenu, linkClickHandler, stayOnTop);
            // ShowDialog blocks until the window closes, so Result is complete when it is
            // returned.
            promptDlg.ShowDialog();
            return promptDlg.Result;
        }

        internal static PromptResult Show(PromptInfo promptInfo)
        {
            PromptDlg promptDlg = new PromptDlg(promptInfo);
            promptDlg.ShowDialog();
            return promptDlg.Result;
        }

        /// <summary>
        /// Blocks the calling thread until the event is set or the timeout passes; the wait result
        /// is discarded, so callers cannot tell which happened.
        /// </summary>
        internal static void WaitForAllPrompts()
        {
            Logger.Info("Enter");
            openPromptEvent.WaitOne(TimeSpan.FromSeconds(WaitForAllPromptsTimeoutInSeconds));
            Logger.Info("Exit");
        }

        /// <summary>
        /// The three button handlers differ only in the ButtonClicked value; a null IsChecked
        /// counts as unchecked.
        /// </summary>
        private void OnButton1(object sender, RoutedEventArgs e)
        {
            Result.ButtonClicked = PromptResult.Button.Button1;
            Result.CheckBox1 = CheckBox1.IsChecked ?? false;
            Result.CheckBox2 = CheckBox2.IsChecked ?? false;
            Result.Reset = reset;
            Close();
        }

        private void OnButton2(object sender, RoutedEventArgs e)
        {
            Result.ButtonClicked = PromptResult.Button.Button2;
            Result.CheckBox1 = CheckBox1.IsChecked ?? false;
            Result.CheckBox2 = CheckBox2.IsChecked ?? false;
            Result.Reset = reset;
            Close();
        }

        private void OnDefaultButton(object sender, RoutedEventArgs e)
        {
            Result.ButtonClicked = PromptResult.Button.DefaultButton;
            Result.CheckBox1 = CheckBox1.IsChecked ?? false;
            Result.CheckBox2 = CheckBox2.IsChecked ?? false;
            Result.Reset = reset;
            Close();
        }

        private static readonly TimeSpan DisableTopmostDelay = TimeSpan.FromSeconds(5);
        private DispatcherTimer topmostTimer;
    }
}
