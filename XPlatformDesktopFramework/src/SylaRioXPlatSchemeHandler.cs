/*
 * Serves files from an embedded file provider to WebView2 under a custom scheme and fixed host, so
 * pages load from one stable origin. The constructor derives a resource root from the startup
 * target's folder and a startup URI from its file name. ApplyCustomSchemeHandler must then receive
 * the CoreWebView2 so that the environment is captured before requests arrive. Each request URI is
 * unescaped, mapped under the root, checked for dot segments, opened and answered with a content
 * type, and failures go through CreateNotFoundResponse. CreateSchemeRegistration is static because
 * the scheme has to be registered when the environment is created.
 */
using Microsoft.Extensions.FileProviders;
using Microsoft.Web.WebView2.Core;
using System;
using System.Diagnostics;
using System.IO;

namespace XPlatformDesktopFramework
{
    // Handler for sylarioxplat:// URI scheme to serve static content from local path or embedded resources
    // Not thread-safe, should be only accessed from the UI thread
    internal sealed class SylaRioXPlatSchemeHandler
    {
        internal const string SchemeName = "sylarioxplat";
        private const string SchemeHost = "localhost";

        /// <summary>
        /// Folder part of the startup target, prefixed to every requested path. It is empty when
        /// the target has no folder.
        /// </summary>
        private readonly string resourceRoot;
        private readonly IFileProvider embeddedFileProvider;
        /// <summary>
        /// Captured by ApplyCustomSchemeHandler. CreateResponse cannot build any response until it
        /// is set.
        /// </summary>
        private CoreWebView2Environment environment;

        public Uri Origin { get; }

        public Uri StartupUri { get; }

        public SylaRioXPlatSchemeHandler(string startupTarget, IFileProvider embeddedFileProvider, string startupQuery = null)
        {
            if (string.IsNullOrWhiteSpace(startupTarget))
            {
                throw new ArgumentException("Startup target must be provided.", nameof(startupTarget));
            }

            this.embeddedFileProvider = embeddedFileProvider ?? throw new ArgumentNullException(nameof(embeddedFileProvider));

            resourceRoot = GetResourceRootFromStartupTarget(startupTarget);

            Origin = new Uri($"{SchemeName}://{SchemeHost}");
            StartupUri = new UriBuilder(Origin) { Path = Path.GetFileName(startupTarget.Trim().Replace('\\', '/').Trim('/')), Query = startupQuery }.Uri;
        }

        public bool IsAllowedNavigation(Uri uri)
        {
            // Reject cross-origin navigation, our origin does not include the path
            return string.Equals(uri.Scheme, SchemeName, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(uri.Host, SchemeHost, StringComparison.OrdinalIgnoreCase);
        }

        public static CoreWebView2CustomSchemeRegistration CreateSchemeRegistration()
        {
            // The controller passes this registration into the environment options. Registering it
            // later would not take effect, since the environment is created with it.
            return new CoreWebView2CustomSchemeRegistration(SchemeName)
            {
                // sylarioxplat:// is considered a secure scheme
                TreatAsSecure = true,
                // sylarioxplat://localhost/* can have cookies, document.hasFocus
                HasAuthorityComponent = true,
                // sylarioxplat://localhost/ is considered a valid initation origin
                AllowedOrigins = { $"{SchemeName}://{SchemeHost}" },
            };
        }

        public void ApplyCustomSchemeHandler(CoreWebView2 coreWebView2)
        {
            if (coreWebView2 == null)
            {
                throw new ArgumentNullException(nameof(coreWebView2));
            }

            environment = coreWebView2.Environment;

            // The filter limits WebResourceRequested to this origin, covering every resource
            // context and request source kind.
            coreWebView2.AddWebResourceRequestedFilter($"{SchemeName}://{SchemeHost}/*", CoreWebView2WebResourceContext.All, CoreWebView2WebResourceRequestSourceKinds.All);
            coreWebView2.WebResourceRequested += OnWebResourceRequested;
        }

        private void OnWebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            // The URI is parsed again here so that a malformed request gets a 404 instead of an
            // exception.
            if (!Uri.TryCreate(e.Request.Uri, UriKind.Absolute, out Uri uri))
            {
                Trace.TraceError($"Invalid request URI: '{e.Request.Uri}'");
                e.Response = CreateNotFoundResponse();
                return;
            }

            string resourcePath = GetResourcePathForRequest(uri);
            // A null path means the traversal check rejected the request.
            if (string.IsNullOrWhiteSpace(resourcePath))
            {
                Trace.TraceError($"No resource path for {e.Request.Uri}");
                e.Response = CreateNotFoundResponse();
                return;
            }

            try
            {
                Stream stream = CreateEmbeddedStream(resourcePath);
                if (stream == null)
                {
                    Trace.TraceError($"Resource '{resourcePath}' not found for {e.Request.Uri}");
                    e.Response = CreateNotFoundResponse();
                    return;
                }

                string mimeType = GetMimeType(resourcePath);
                e.Response = CreateResponse(200, "OK", mimeType, stream);
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Error reading '{resourcePath}': {ex}");
                e.Response = CreateNotFoundResponse();
            }
        }

        private CoreWebView2WebResourceResponse CreateNotFoundResponse()
        {
            return CreateResponse(404, "Not Found", "text/plain", Stream.Null);
        }

        private string GetResourcePathForRequest(Uri uri)
        {
            // Unescaping first means an encoded "%2E%2E" segment reaches the traversal check as
            // "..".
            string resourcePath = Uri.UnescapeDataString(uri.AbsolutePath);

            // Serve default document if no extension
            if (!Path.HasExtension(resourcePath))
            {
                // With no extension the path counts as a folder: "/" becomes "/index.html",
                // "/docs" becomes "/docs/index.html", and "/app.js" stays as it is.
                resourcePath = resourcePath.EndsWith("/")
                        ? resourcePath + "index.html"
                        : resourcePath + "/index.html";
            }

            // Remove leading slash
            resourcePath = resourcePath.TrimStart('/');

            // Reject paths with relative navigation for security
            if (HasRelativePathTraversal(resourcePath))
            {
                return null;
            }

            // For example, root "my.app/StaticContent" and request "/css/site.css" give
            // "my.app/StaticContent/css/site.css".
            return resourceRoot + "/" + resourcePath;
        }

        private static bool HasRelativePathTraversal(string path)
        {
            // Empty segments from "//" are dropped. Only a segment that is exactly "." or ".."
            // counts, so "..foo" passes.
            string[] segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string segment in segments)
            {
                if (segment == "." || segment == "..")
                {
                    return true;
                }
            }

            return false;
        }

        private Stream CreateEmbeddedStream(string resourcePath)
        {
            var fileInfo = embeddedFileProvider.GetFileInfo(resourcePath);
            // Missing files and directories both return null, which the caller turns into a 404.
            if (!fileInfo.Exists || fileInfo.IsDirectory)
            {
                return null;
            }

            return fileInfo.CreateReadStream();
        }

        private CoreWebView2WebResourceResponse CreateResponse(int statusCode, string statusText, string contentType, Stream contentStream)
        {
            // Before ApplyCustomSchemeHandler has run there is no environment, so null is returned
            // in place of a response.
            if (environment == null)
            {
                Trace.TraceError($"Cannot create response: WebView2 environment not initialized.");
                return null;
            }

            Stream stream = contentStream ?? Stream.Null;
            // The header block is a single CRLF-terminated line giving only the content type.
            string headers = $"Content-Type: {contentType}" + "\r\n";

            return environment.CreateWebResourceResponse(stream, statusCode, statusText, headers);
        }

        private static string GetMimeType(string path)
        {
            // Lower-casing makes ".HTML" match. Every other extension, such as images or JSON, is
            // served as application/octet-stream.
            switch (Path.GetExtension(path)?.ToLowerInvariant())
            {
                case ".html":
                case ".htm":
                    return "text/html";
                case ".js":
                    return "application/javascript";
                case ".css":
                    return "text/css";
                default:
                    return "application/octet-stream";
            }
        }

        // Map the startup target path to the resource root path.
        // For example, "my.app/StaticContent/index.html" will end the stream part "my.app/StaticContent"
        private static string GetResourceRootFromStartupTarget(string startupTarget)
        {
            // Backslashes become slashes and outer slashes are trimmed. For example,
            // "\my.app\StaticContent\index.html" becomes "my.app/StaticContent/index.html", and a
            // target of only slashes is rejected.
            string normalized = startupTarget.Trim().Replace('\\', '/').Trim('/');
            if (string.IsNullOrWhiteSpace(normalized))
            {
                throw new ArgumentException("Startup target must include a relative path.", nameof(startupTarget));
            }

            int lastSlashIndex = normalized.LastIndexOf('/');
            if (lastSlashIndex >= 0)
            {
                return normalized.Substring(0, lastSlashIndex);
            }

            // A bare file name such as "index.html" has no folder, so the root is empty.
            return string.Empty;
        }
    }
}
