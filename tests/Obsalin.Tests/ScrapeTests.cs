/*
 * Drives scrapes through the plug-in window over local test pages. It covers building the plug-in
 * as the host does, a full run up to the completion dialog, the limit box, a start before the
 * browser is ready, the list phase alone, image blocking through the web-resource filter, and the
 * safe element lookups on a bad selector. Quick sets every interval maximum to 1.
 */
using Newtonsoft.Json.Linq;
using Microsoft.Web.WebView2.WinForms;
using Obsalin;
using Obsalin.Libs;
using Sunny.UI;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using WebView2.DevTools.Dom;
using Xunit;
using static Obsalin.Tests.Ui;

namespace Obsalin.Tests
{
    public class ScrapeTests
    {
        static readonly AppSettings Quick = new AppSettings { IntervalListMax = 1, IntervalNextPageMax = 1, IntervalDetailMax = 1 };

        [Fact]
        public void PluginMadeAsTheHostMakesItShowsItsWorkWindowUnderItsName()
        {
            var plugin = Run(() => new AppPlugin(new Account { Id = "42", Code = "ACME" }, new Host.FrmMenu()));
            FrmTemplate window = plugin.PluginForm();
            Assert.Contains(plugin.FrmPlugin, window.Controls.Cast<Control>());
            // The name begins with the account's Code and ends with its Id.
            Assert.StartsWith("ACME", plugin.Name());
            Assert.EndsWith("42", plugin.Name());
        }

        [Fact]
        public void StartRunsThroughTheListAndDetailPagesToTheResultsAndTheLists()
        {
            using var server = new Server();
            var plugin = Open(Guid.NewGuid().ToString(), Quick);
            var form = plugin.FrmPlugin;
            var proses = Get<UIButton>(form, "BtnProses");
            // Set before any click, so each dialog returns at once and LastDialog records the text
            // asserted next.
            UIForm.TestAnswer = true;

            // Without a list checked nothing starts
            Run(() => proses.PerformClick());
            Assert.Equal(ButtonTexts.Current.SelectListBeforeStart, UIForm.LastDialog);
            Assert.False(Get<AppSession>(form, "Session").IsProcessing);

            CheckList(form, "L1");
            Run(() => proses.PerformClick());
            WaitFor(() => UIForm.LastDialog == ButtonTexts.Current.Completed, 90);

            var results = Get<AxScrape>(form, "Result").Datas;
            Assert.Equal(new[] { "Toko Maju Jaya", "Kedai Sentosa", "Bengkel Abadi" }, results.Select(r => r.Name));
            Assert.Equal("081234567890", results[0].Phone);
            Assert.Equal("Jl. Sudirman 5 - Bandung", results[1].Address);
            // The log line for the last detail page counts it as the third of three.
            Assert.Contains(Get<AxLog>(form, "Log").Datas, l => l.Message.StartsWith(ButtonTexts.Current.GetDetail + " ke-3 dari 3"));
            Assert.Equal(3, JObject.Parse(File.ReadAllText(server.Data))["Leads"]["L1"].Count());
            // Run yields the text only while the button is enabled, so this checks both that it
            // was re-enabled and that it reads Start again.
            Assert.Equal(ButtonTexts.Current.Start, Run(() => proses.Enabled ? proses.Text : ""));
            Run(() => plugin.PluginForm().Close());
        }

        [Fact]
        public void LimitThatIsNoNumberStopsAtOnceAndTheUnlimitedWordScrollsOnAListWithoutPager()
        {
            using var server = new Server();
            var plugin = Open(Guid.NewGuid().ToString(), Quick);
            var form = plugin.FrmPlugin;
            var proses = Get<UIButton>(form, "BtnProses");
            var session = Get<AppSession>(form, "Session");
            CheckList(form, "L1");

            // A limit that is no number returns at once: the button stays enabled, shows Start,
            // and no run begins.
            Run(() => { Get<UITextBox>(form, "LimitResults").Text = "abc"; proses.PerformClick(); });
            Assert.Equal((true, ButtonTexts.Current.Start, false), Run(() => (proses.Enabled, proses.Text, session.IsProcessing)));

            Run(() => { Get<UITextBox>(form, "LimitResults").Text = "誘致"; proses.PerformClick(); });
            // ScrollKe reaching 2 shows that the pagerless list page is being scrolled. The limit
            // becomes 9999, three targets are held, and the run goes on until the next click stops
            // it.
            WaitFor(() => session.ScrollKe >= 2);
            Assert.Equal((9999, 3, true), (session.TargetLimit, session.Targets.Count, session.IsProcessing));
            Run(() => proses.PerformClick());
            Run(() => plugin.PluginForm().Close());
        }

        [Fact]
        public void StartBeforeTheBrowserIsUpLogsTheFailedPageRead()
        {
            using var server = new Server();
            var menu = new Host.FrmMenu();
            var plugin = Run(() => new AppPlugin(new Account { Id = Guid.NewGuid().ToString(), Code = "TEST" }, menu));
            var form = plugin.FrmPlugin;
            // The window is shown but Start is never called, so the browser is not up when the run
            // tries to read the page, and the failure is logged with counter 1.
            Run(() => (menu.Window = plugin.PluginForm()).Show());
            CheckList(form, "L1");

            Run(() => { Get<UITextBox>(form, "LimitResults").Text = "3"; Get<UIButton>(form, "BtnProses").PerformClick(); });
            WaitFor(() => Get<AxLog>(form, "Log").Datas.Any(l => l.Message.StartsWith("指纹浏览器初始化出错 1 ")));
            Run(() => plugin.PluginForm().Close());
        }

        [Fact]
        public async Task ListPhaseFindsTheTargetsOrStopsOnAPageWithoutItems()
        {
            var plugin = Open(Guid.NewGuid().ToString());
            var form = plugin.FrmPlugin;
            var browser = Get<AxBrowser>(form, "Browser");
            await Run(() => browser.InitDriver());
            // The driver appears only after initialization, so the test polls for it before
            // reading the list.
            WaitFor(() => Get<WebView2DevToolsContext>(form, "Driver") != null);

            Assert.Equal(3, (await Run(() => form.GetList())).Count);
            var session = Get<AppSession>(form, "Session");
            Assert.Equal(new[] { "Toko Maju Jaya", "Kedai Sentosa", "Bengkel Abadi" }, session.Targets.Select(t => t.Name));
            // Target links are held as absolute addresses under Pages.
            Assert.Equal(Pages + "detail-2.html", session.Targets[1].Url);

            await Run(() => browser.NavigateAndWaitAsync(Pages + "detail-1.html"));
            // A detail page holds no list items, so GetList returns nothing, and the last log line
            // is the no-result stop.
            Assert.Empty(await Run(() => form.GetList()));
            Assert.Equal(ButtonTexts.Current.NoResultStop, Get<AxLog>(form, "Log").Datas.Last().Message);
            Run(() => plugin.PluginForm().Close());
        }

        [Fact]
        public async Task LoadImagesOffAnswersThePageImageEmptyAndCheckedLetsItLoad()
        {
            var plugin = Open(Guid.NewGuid().ToString());
            var browser = Get<AxBrowser>(plugin.FrmPlugin, "Browser");
            var answers = new System.Collections.Generic.List<Microsoft.Web.WebView2.Core.CoreWebView2WebResourceResponse>();
            // This handler is added after the plug-in's own, so it sees e.Response as the plug-in
            // left it.
            Run(() => browser.WebView.CoreWebView2.WebResourceRequested += (s, e) => answers.Add(e.Response));
            Assert.False(browser.Cfg.IsAllowImages);

            await Run(() => browser.NavigateAndWaitAsync(Pages + "detail-1.html"));
            // With images off, the single filtered request on detail-1 is answered with an empty
            // stream. Ticking the box triggers a second request, which gets no response, so the
            // image loads.
            Assert.Equal(0, answers.Single().Content.Length);
            Run(() => Get<UICheckBox>(plugin.FrmPlugin, "IsLoadImages").Checked = true);
            WaitFor(() => answers.Count == 2);
            Assert.Null(answers[1]);
            Run(() => plugin.PluginForm().Close());
        }

        [Fact]
        public async Task FindElementSafeGivesNullOnAnInvalidSelector()
        {
            var driver = await Run(async () =>
            {
                var view = new Microsoft.Web.WebView2.WinForms.WebView2();
                await view.EnsureCoreWebView2Async();
                return await view.CoreWebView2.CreateDevToolsContextAsync();
            });
            // "div[" is no valid CSS selector, so the query underneath fails; the Safe variants
            // turn that into null and an empty array.
            Assert.Null(await driver.FindElementSafe("div[", true));
            Assert.Empty(await driver.FindElementsSafe("div[", true));
        }
    }
}
