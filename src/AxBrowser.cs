/*
 * The work window's browser: a WebView2 control with its user data in the session folder, and the
 * DevTools context (Driver) that the scraping steps read the page through.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public class ObsalinBrowserConfig
    {
        public bool IsDefaultImageDetection;
        public string SessionFolder;
        public string OpeningUrl;
        public bool AutoInitBrowser;
        public bool AutoInitDriver;
        public bool AutoOpenDevTools;
        public bool IsAllowImages;
        public bool DeleteFolderBeforeStart;
        public bool IsDebug;

        /// <summary>
        ///     How long GetList waits for the list's elements, in ms
        /// </summary>
        public int DefaultTimeout = 5000;
    }

    public class ObsalinEventArgs : EventArgs
    {
        public string Url { get; set; }
    }

    public class AxBrowser
    {
        public readonly ObsalinBrowserConfig Cfg;
        public readonly Microsoft.Web.WebView2.WinForms.WebView2 WebView = new Microsoft.Web.WebView2.WinForms.WebView2 { Dock = DockStyle.Fill };
        public WebView2DevToolsContext Driver;

        public event Action BrowserInitiated;
        public event Action BrowserReady;
        public event Action DriverInitiated;
        public event EventHandler<ObsalinEventArgs> ResponseFiltered;

        public AxBrowser(ObsalinBrowserConfig cfg)
        {
            Cfg = cfg;
        }

        /// <summary>
        /// Makes the CoreWebView2 and opens OpeningUrl; BrowserReady comes when that page has loaded.
        /// </summary>
        public async Task InitBrowser()
        {
            var environment = await CoreWebView2Environment.CreateAsync(null, Cfg.SessionFolder);
            await WebView.EnsureCoreWebView2Async(environment);
            // Images get an empty response while IsAllowImages is off, read on each request
            WebView.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.Image);
            WebView.CoreWebView2.WebResourceRequested += (s, e) =>
            {
                if (Cfg.IsAllowImages || e.ResourceContext != CoreWebView2WebResourceContext.Image) return;
                e.Response = WebView.CoreWebView2.Environment.CreateWebResourceResponse(new MemoryStream(), 200, "OK", "");
            };
            BrowserInitiated?.Invoke();
            await NavigateAndWaitAsync(Cfg.OpeningUrl);
            BrowserReady?.Invoke();
        }

        public async Task InitDriver(string url = "")
        {
            Driver = await WebView.CoreWebView2.CreateDevToolsContextAsync();
            if (url != "") await NavigateAndWaitAsync(url);
            DriverInitiated?.Invoke();
        }

        /// <summary>
        /// Returns when the page has loaded or timeout (ms) has passed.
        /// </summary>
        public async Task NavigateAndWaitAsync(string url, int timeout = 30_000)
        {
            var loaded = new TaskCompletionSource<bool>();
            EventHandler<CoreWebView2NavigationCompletedEventArgs> onCompleted = (s, e) => loaded.TrySetResult(e.IsSuccess);
            WebView.CoreWebView2.NavigationCompleted += onCompleted;
            try
            {
                WebView.CoreWebView2.Navigate(url);
                await Task.WhenAny(loaded.Task, Task.Delay(timeout));
            }
            finally
            {
                WebView.CoreWebView2.NavigationCompleted -= onCompleted;
            }
        }

        /// <summary>
        /// Each request matching one of urls (* is any text) gets an empty response instead, and ResponseFiltered names it.
        /// </summary>
        public void InitFilterUrl(string[] urls, CoreWebView2WebResourceContext context)
        {
            foreach (var url in urls)
                WebView.CoreWebView2.AddWebResourceRequestedFilter(url, context);
            var patterns = urls.Select(url => new Regex("^" + Regex.Escape(url).Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase)).ToArray();
            WebView.CoreWebView2.WebResourceRequested += (s, e) =>
            {
                if (!patterns.Any(pattern => pattern.IsMatch(e.Request.Uri))) return;
                e.Response = WebView.CoreWebView2.Environment.CreateWebResourceResponse(new MemoryStream(), 200, "OK", "");
                ResponseFiltered?.Invoke(this, new ObsalinEventArgs { Url = e.Request.Uri });
            };
        }

        public void DisposeBrowser()
        {
            WebView.Dispose();
        }
    }
}
