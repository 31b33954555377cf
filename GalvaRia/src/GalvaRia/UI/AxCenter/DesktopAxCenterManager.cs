/*
 * Routes requests to open the AX Center in three ways. It builds a context from a search result
 * item (a file's id and extension, or a folder's id) and passes it over IPC, marked as a summary
 * request for Summarize. It can also create and show a local AX Center window after a WebView2
 * version check, holding each such window in a static set until its Closed event fires.
 * Separately, it shows an unsupported-version prompt, counting each display and which choice the
 * user made.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using GalvaRia.Model;
using GalvaRia.Properties;
using Shared;
using Shared.UI.XPlatformDesktop;

namespace GalvaRia.UI.AxCenter
{
    internal static class DesktopAxCenterManager
    {
        private const string UpdateHelpUrl = "https://support.vendor.example/hc/articles/360043697474";
        private const string UpdatePromptShownMetric = "ai_center_update_prompt_shown";
        private const string UpdatePromptPrimaryActionMetric = "ai_center_update_prompt_primary_action";
        private const string UpdatePromptDismissMetric = "ai_center_update_prompt_dismiss";

        /// <summary>
        /// Windows are added in CreateWindow and removed by their own Closed handler, so the set
        /// holds the windows opened here that have not yet closed.
        /// </summary>
        private static readonly HashSet<AxCenterWindow> activeWindows = [];

        internal static void HandleUnsupportedPrompt()
        {
            // The shown metric is sent before the dialog opens, so every display is counted
            // whatever the user then chooses.
            IPC.SendCountMetric(UpdatePromptShownMetric, 1);
            PromptDlg.PromptResult result = PromptDlg.Show(
                Resources.AxCenterUnsupportedMessage,
                Resources.AxCenterUnsupportedTitle,
                button1: Resources.AxCenterUnsupportedCloseButton,
                defaultButton: Resources.AxCenterUnsupportedLearnHowToUpdateButton
            );
            // Only the default button, labelled to learn how to update, opens the help article;
            // any other result is counted as a dismissal.
            if (result.ButtonClicked == PromptDlg.PromptResult.Button.DefaultButton)
            {
                IPC.SendCountMetric(UpdatePromptPrimaryActionMetric, 1);
                OpenInSystemBrowser browser = new OpenInSystemBrowser();
                browser.OpenUrl(UpdateHelpUrl, BelleLin.OpenUrlActionType.UpdateAiFeaturesHelpArticle);
            }
            else
            {
                IPC.SendCountMetric(UpdatePromptDismissMetric, 1);
            }
        }

        internal static void ShowAxCenterWindow(string contextQuery)
        {
            Logger.Info($"contextQuery: {contextQuery}");
            AxCenterWindow w = CreateWindow(contextQuery);
            // CreateWindow returns null when WebView2 is too old or required files are missing,
            // and the null-conditional then skips Show.
            w?.Show();
        }

        private static AxCenterWindow CreateWindow(string contextQuery)
        {
            // The version is checked before constructing the window, so the user gets the too-low
            // prompt instead of a failed window.
            if (!WebView2Checker.IsMinimumVersionMet(XPlatformDesktopWindow.MinimumWebView2Version))
            {
                Trace.TraceWarning("WebView2 version too low.");
                WebView2Checker.ShowVersionTooLowPrompt();
                return null;
            }

            AxCenterWindow ret;
            try
            {
                ret = new AxCenterWindow(contextQuery);
            }
            catch (FileNotFoundException)
            {
                Logger.Error("Could not find required files to open AX Center.");
                return null;
            }
            
            activeWindows.Add(ret);
            // The handler closes over ret, so each window removes itself from the set when it
            // closes.
            ret.Closed += delegate
            {
                Logger.Info("AX Center window closed");
                activeWindows.Remove(ret);
            };
            return ret;
        }

        internal static void Open(SearchResultItem searchResultItem)
        {
            BelleLin.OpenAXCenterContext context = CreateOpenAxCenterContext(searchResultItem);

            IPC.OpenAXCenter(BelleLin.OpenAXCenterEntryPoint.Context, context);
        }

        internal static void Summarize(SearchResultItem searchResultItem)
        {
            BelleLin.OpenAXCenterContext context = CreateOpenAxCenterContext(searchResultItem);
            // The context is the same one Open sends, with only the prompt type changed to request
            // a summary.
            context.PromptType = BelleLin.OpenAXCenterPromptType.Summary;

            IPC.OpenAXCenter(BelleLin.OpenAXCenterEntryPoint.Context, context);
        }

        private static BelleLin.OpenAXCenterContext CreateOpenAxCenterContext(SearchResultItem searchResultItem)
        {
            BelleLin.OpenAXCenterContext context = new BelleLin.OpenAXCenterContext();
            // An item that is neither a file nor a folder yields a context with no ids set.
            if (searchResultItem.IsFile())
            {
                // For example "Report.PDF" gives ".pdf" and then "pdf", while a name with no
                // extension gives an empty string and skips the Substring.
                string fileExtension = Path.GetExtension(searchResultItem.Name).ToLowerInvariant();
                if (!string.IsNullOrEmpty(fileExtension))
                {
                    // File extentions do not contain the preceding period
                    fileExtension = fileExtension.Substring(1);
                }
                context.FileId = searchResultItem.ID.Id;
                context.FileExtension = fileExtension;
            }
            else if (searchResultItem.IsFolder())
            {
                context.FolderId = searchResultItem.ID.Id;
            }

            return context;
        }
    }
}
