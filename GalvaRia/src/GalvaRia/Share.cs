/*
 * Opens a sharing page for a file or folder in a dialog. ShareItem asks IPC for a token for the
 * item, and the callback calls Show only when the code is Success, so other codes end after
 * logging. Show queues two separate UI dispatcher actions: first closing any existing share
 * dialog, then getting a dialog, navigating its browser pane to a URL built from the item, and
 * showing it. The token goes in a JSON POST body, not in the URL.
 */
using GalvaRia.Model;
using GalvaRia.UI;
using Shared;
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;

namespace GalvaRia
{
    internal static class Share
    {
        private const string PublicBaseShareUrl = "https://app.cloudshare.example";
        private const string ShareUrlPath = "index.php";
        private const string MilarenRunMode = "drive_content_sharing_page";
        private const string ContentTypeHeader = "Content-Type: application/json";

        private static Uri BaseShareUrl
        {
            get { return new Uri(PublicBaseShareUrl); }
        }

        internal static void ShareItem(ItemIdentifier id)
        {
            Logger.Enter();
            IPC.ItemToken(id, (requestId, token, code) =>
            {
                Logger.Info(String.Format("request id: {0}, token: '{1}', code: {2}",
                    requestId, Logger.ObfuscateString(token), code));
                if (code == TokenReturnCode.Success)
                    Show(id, token);
            });
        }

        private static void Show(ItemIdentifier id, string token)
        {
            Logger.Info("token: " + Logger.ObfuscateString(token));
            // This is a singleton window e.g, only 1 at a time
            SafeUIDispatcher.BeginInvoke(() => SingletonDialog<ShareDlg>.Close());
            SafeUIDispatcher.BeginInvoke(() =>
            {
                var dlg = SingletonDialog<ShareDlg>.Dialog();
                // The null target frame loads the page in the pane itself, and the payload and
                // header make the request a POST with a JSON body.
                dlg.BrowserPane.Navigate(GenerateUrl(id), null, GeneratePostPayload(token), ContentTypeHeader);
                dlg.Show();
            });
        }

        private static Uri GenerateUrl(ItemIdentifier id)
        {
            // "index.php?rm=drive_content_sharing_page&itemType=file&itemId=12345"
            UriBuilder ub = new UriBuilder(new Uri(BaseShareUrl, ShareUrlPath));
            // .NET 4.0, System.Web.HtttpUtility.ParseQueryString: Needs .Net 4.0
            NameValueCollection qs = HttpUtility.ParseQueryString(ub.Query);
            qs["rm"] = MilarenRunMode;

            qs["itemType"] = ItemTypeToString(id);
            qs["itemId"] = id.Id;
            // Writing the collection back URL-encodes the values, giving for example rm first,
            // then itemType=file and itemId=12345.
            ub.Query = qs.ToString();
            return ub.Uri;
        }

        private static string ItemTypeToString(ItemIdentifier id)
        {
            switch (id.IType)
            {
                case ItemIdentifier.ItemType.Folder:
                    return "folder";
                case ItemIdentifier.ItemType.File:
                    return "file";
                default:
                    return "unknown";
            }
        }

        private static byte[] GeneratePostPayload(string token)
        {
            // The body is built by concatenation and ASCII-encoded; for example, token abc gives {
            // "token": "abc" }.
            return Encoding.ASCII.GetBytes("{ \"token\": \"" + token + "\" }");
        }
    }
}
