/*
 * Safe lookups on the page for the scraping steps: a missing element, an empty or invalid selector
 * gives null or an empty array, never a throw. An element with the hidden attribute is not visible.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public static class WebView2Helper
    {
        public static async Task<HtmlElement> FindElementSafe(this WebView2DevToolsContext driver, string selector, bool requireVisible)
        {
            return (await driver.FindElementsSafe(selector, requireVisible)).FirstOrDefault();
        }

        public static async Task<HtmlElement[]> FindElementsSafe(this WebView2DevToolsContext driver, string selector, bool requireVisible)
        {
            try
            {
                if (driver == null || string.IsNullOrEmpty(selector)) return new HtmlElement[0];
                var elements = await driver.QuerySelectorAllAsync(selector);
                if (!requireVisible) return elements;
                var visible = await Task.WhenAll(elements.Select(async e => await e.GetAttributeAsync("hidden") == null));
                return elements.Where((e, i) => visible[i]).ToArray();
            }
            catch (Exception)
            {
                return new HtmlElement[0];
            }
        }

        /// <summary>
        /// The elements found within timeout (ms), looking again every half second; empty when none.
        /// </summary>
        public static async Task<HtmlElement[]> WaitElementsSafe(WebView2DevToolsContext driver, string selector, bool requireVisible, int timeout)
        {
            var watch = Stopwatch.StartNew();
            var elements = await driver.FindElementsSafe(selector, requireVisible);
            while (elements.Length == 0 && !string.IsNullOrEmpty(selector) && watch.ElapsedMilliseconds < timeout)
            {
                await Task.Delay(500);
                elements = await driver.FindElementsSafe(selector, requireVisible);
            }
            return elements;
        }

        /// <summary>
        /// Clears the browser's cache and cookies and gives the current page's URL.
        /// </summary>
        public static async Task<string> ClearCache(Microsoft.Web.WebView2.WinForms.WebView2 webView)
        {
            await webView.CoreWebView2.Profile.ClearBrowsingDataAsync();
            return webView.CoreWebView2.Source;
        }

        public static async Task<HtmlElement> GetDocumentElementAsync(this CoreWebView2 coreWebView2)
        {
            var context = await coreWebView2.CreateDevToolsContextAsync();
            return await context.QuerySelectorAsync("html");
        }
    }
}
