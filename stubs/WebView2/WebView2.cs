/*
 * Stand-in for the WebView2 browser (its Edge runtime is Windows-only) and for WebView2.DevTools.Dom
 * (not served), under the real API's names, with only the members the plug-in calls. It is a renderer
 * stand-in: it loads http(s) and file URLs (for a file, query and fragment are ignored), parses the
 * page with AngleSharp and answers from that document. It has no layout and no script engine:
 * ScrollIntoViewIfNeededAsync does nothing and EvaluateFunctionAsync returns the default. A request
 * (the page as a Document, then each <img src> of it as an Image) that an added web-resource filter
 * matches raises WebResourceRequested first, and a response set there replaces the page or keeps the
 * image from loading. The control paints the page's address, title and text, then a line for each
 * image loaded (its address): it fetches no image bytes and draws no picture.
 */
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core
{
    public enum CoreWebView2WebResourceContext { All, Document, Stylesheet, Image, Media, Font, Script }

    public class CoreWebView2Environment
    {
        public string UserDataFolder { get; private set; }

        /// <summary>
        /// Without a userDataFolder the real CreateAsync uses a default folder. Here UserDataFolder
        /// stays null, and ClearBrowsingDataAsync then fails on it.
        /// </summary>
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null)
        {
            if (!string.IsNullOrEmpty(userDataFolder)) Directory.CreateDirectory(userDataFolder);
            return Task.FromResult(new CoreWebView2Environment { UserDataFolder = userDataFolder });
        }

        /// <summary>
        /// The headers argument is ignored, so the response carries no headers, while the real
        /// CreateWebResourceResponse parses them into the response.
        /// </summary>
        public CoreWebView2WebResourceResponse CreateWebResourceResponse(Stream content, int statusCode, string reasonPhrase, string headers)
            => new CoreWebView2WebResourceResponse { Content = content, StatusCode = statusCode, ReasonPhrase = reasonPhrase };
    }

    public class CoreWebView2WebResourceResponse
    {
        public Stream Content { get; set; }
        public int StatusCode { get; set; }
        public string ReasonPhrase { get; set; }
    }

    public class CoreWebView2WebResourceRequest
    {
        public string Uri { get; internal set; }
    }

    public class CoreWebView2WebResourceRequestedEventArgs : EventArgs
    {
        public CoreWebView2WebResourceRequest Request { get; internal set; }
        public CoreWebView2WebResourceContext ResourceContext { get; internal set; }
        public CoreWebView2WebResourceResponse Response { get; set; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        public bool IsSuccess { get; internal set; }
    }

    public class CoreWebView2Profile
    {
        internal CoreWebView2Environment Environment;

        /// <summary>Empties the user data folder, where a browser keeps its cache and cookies.</summary>
        public Task ClearBrowsingDataAsync() => Task.Run(() =>
        {
            var folder = new DirectoryInfo(Environment.UserDataFolder);
            foreach (var file in folder.GetFiles()) file.Delete();
            foreach (var dir in folder.GetDirectories()) dir.Delete(true);
        });
    }

    public class CoreWebView2
    {
        readonly HtmlParser Parser = new HtmlParser();
        readonly List<(Regex Uri, CoreWebView2WebResourceContext Context)> Filters = new List<(Regex, CoreWebView2WebResourceContext)>();
        /// <summary>
        /// Events are posted to the context current when this object is made. If it is made off a
        /// UI thread, they run on pool threads, unlike the real control, which raises them on its
        /// UI thread.
        /// </summary>
        readonly SynchronizationContext Context = SynchronizationContext.Current ?? new SynchronizationContext();
        readonly Control View;
        int Navigation;

        internal IDocument Document;
        internal List<string> Images = new List<string>();

        public CoreWebView2Environment Environment { get; }
        public CoreWebView2Profile Profile { get; }
        public string Source { get; private set; } = "about:blank";

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        public event EventHandler<CoreWebView2WebResourceRequestedEventArgs> WebResourceRequested;

        internal CoreWebView2(CoreWebView2Environment environment, Control view)
        {
            Environment = environment;
            Profile = new CoreWebView2Profile { Environment = environment };
            View = view;
            Document = Parser.ParseDocument("");
        }

        public void AddWebResourceRequestedFilter(string uri, CoreWebView2WebResourceContext resourceContext)
            => Filters.Add((new Regex("^" + Regex.Escape(uri).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase), resourceContext));

        /// <summary>Raises WebResourceRequested where a filter matches; returns the response set there, or null.</summary>
        CoreWebView2WebResourceResponse Request(string url, CoreWebView2WebResourceContext context)
        {
            var args = new CoreWebView2WebResourceRequestedEventArgs { Request = new CoreWebView2WebResourceRequest { Uri = url }, ResourceContext = context };
            if (Filters.Any(f => f.Uri.IsMatch(url) && (f.Context == CoreWebView2WebResourceContext.All || f.Context == context)))
                WebResourceRequested?.Invoke(this, args);
            return args.Response;
        }

        /// <summary>uri is absolute; a newer navigation replaces one still loading.</summary>
        public void Navigate(string uri)
        {
            var id = ++Navigation;
            var url = new Uri(uri).ToString();
            var response = Request(url, CoreWebView2WebResourceContext.Document);
            Task.Run(() => response != null ? new StreamReader(response.Content).ReadToEnd() : Load(url))
                .ContinueWith(load => Context.Post(_ => Loaded(id, url, load), null));
        }

        public void Reload() => Navigate(Source);

        static string Load(string url)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                return File.ReadAllText(new Uri(url.Split('?', '#')[0]).LocalPath);
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                return client.DownloadString(url);
        }

        void Loaded(int id, string url, Task<string> load)
        {
            if (id != Navigation) return;
            Source = url;
            Document = Parser.ParseDocument(load.IsFaulted ? "" : load.Result);
            Images = Document.QuerySelectorAll("img[src]").Select(img => new Uri(new Uri(url), img.GetAttribute("src")).ToString())
                .Where(src => Request(src, CoreWebView2WebResourceContext.Image) == null).ToList();
            View.Invalidate();
            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs { IsSuccess = !load.IsFaulted });
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        public CoreWebView2 CoreWebView2 { get; private set; }

        public Uri Source
        {
            get => CoreWebView2 == null ? null : new Uri(CoreWebView2.Source);
            // Set before EnsureCoreWebView2Async, the address is dropped in this stub, whereas the
            // real control starts initialization and then navigates.
            set => CoreWebView2?.Navigate(value.ToString());
        }

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            // A second call keeps the first core and ignores the environment given, while the real
            // control throws on a different environment.
            CoreWebView2 = CoreWebView2 ?? new CoreWebView2(environment ?? new CoreWebView2Environment(), this);
            return Task.CompletedTask;
        }

        public void Reload() => CoreWebView2?.Reload();

        protected override void OnPaint(PaintEventArgs e)
        {
            var doc = CoreWebView2?.Document;
            var text = CoreWebView2?.Source + "\n\n" + doc?.Title + "\n\n" + doc?.Body?.TextContent.Trim() + "\n\n" + string.Join("\n", CoreWebView2?.Images ?? new List<string>());
            TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
        }
    }
}

namespace WebView2.DevTools.Dom
{
    public static class CoreWebView2Extensions
    {
        public static async Task<WebView2DevToolsContext> CreateDevToolsContextAsync(this CoreWebView2 coreWebView2)
        {
            await Task.Yield();
            return new WebView2DevToolsContext(coreWebView2);
        }
    }

    /// <summary>Answers from the document the browser shows at the time of each call.</summary>
    public class WebView2DevToolsContext
    {
        readonly CoreWebView2 Core;

        internal WebView2DevToolsContext(CoreWebView2 core)
        {
            Core = core;
        }

        public Task<HtmlElement> QuerySelectorAsync(string selector) => HtmlElement.One(Core.Document.QuerySelector(selector));

        public Task<HtmlElement[]> QuerySelectorAllAsync(string selector) => HtmlElement.All(Core.Document.QuerySelectorAll(selector));

        public Task EvaluateFunctionAsync(string script, params object[] args) => Task.CompletedTask;

        public Task DisposeAsync() => Task.CompletedTask;
    }

    public class HtmlElement
    {
        readonly IElement Element;

        HtmlElement(IElement element)
        {
            Element = element;
        }

        internal static Task<HtmlElement> One(IElement element) => Task.FromResult(element == null ? null : new HtmlElement(element));

        internal static Task<HtmlElement[]> All(IEnumerable<IElement> elements) => Task.FromResult(elements.Select(e => new HtmlElement(e)).ToArray());

        public Task<HtmlElement> QuerySelectorAsync(string selector) => One(Element.QuerySelector(selector));

        public Task<HtmlElement[]> QuerySelectorAllAsync(string selector) => All(Element.QuerySelectorAll(selector));

        /// <summary>
        /// TextContent includes hidden and script text and is trimmed here; the real
        /// GetInnerTextAsync returns the rendered innerText.
        /// </summary>
        public Task<string> GetInnerTextAsync() => Task.FromResult(Element.TextContent.Trim());

        public Task<string> GetOuterHtmlAsync() => Task.FromResult(Element.OuterHtml);

        public Task<string> GetAttributeAsync(string attributeName) => Task.FromResult(Element.GetAttribute(attributeName));

        public Task<T> GetAttributeAsync<T>(string attributeName)
        {
            var value = Element.GetAttribute(attributeName);
            return Task.FromResult(value == null ? default : (T)Convert.ChangeType(value, typeof(T)));
        }

        public Task ScrollIntoViewIfNeededAsync(bool? centerIfNeeded = null) => Task.CompletedTask;

        public Task<T> EvaluateFunctionAsync<T>(string script, params object[] args) => Task.FromResult(default(T));
    }
}
