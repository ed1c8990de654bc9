/*
 * Test helpers: one UI thread with a message loop for every window, the plug-in opened as the host
 * opens it, the lists server stand-in on a free port, and reads of the work window's fields.
 */
using Obsalin;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obsalin.Tests
{
    static class Ui
    {
        static Form Loop;

        static Ui()
        {
            // The loop's thread must not touch Ui's fields while this static constructor runs
            var ready = new ManualResetEventSlim();
            Form loop = null;
            var thread = new Thread(() =>
            {
                loop = new Form();
                var handle = loop.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            Loop = loop;
        }

        public static T Run<T>(Func<T> work) => (T)Loop.Invoke(work);

        public static void Run(Action work) => Loop.Invoke(work);

        public static void WaitFor(Func<bool> done, int seconds = 60)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!Run(done))
            {
                Assert.True(DateTime.Now < until, "timed out");
                Thread.Sleep(200);
            }
        }

        public static T Get<T>(object owner, string name)
            => (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);

        public static object Call(object owner, string name, params object[] args)
            => owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(owner, args);

        public static string Sample(string file)
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Obsalin.sln"))) dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "stubs", "Host", "sample", file);
        }

        /// <summary>
        /// The sample pages in a folder of their own, the list's links made absolute as a site gives them.
        /// </summary>
        public static readonly string Pages = new Func<string>(() =>
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            foreach (var page in new[] { "detail-1.html", "detail-2.html", "detail-3.html" })
                File.Copy(Sample(page), Path.Combine(folder, page));
            var pages = new Uri(folder + "/").AbsoluteUri;
            File.WriteAllText(Path.Combine(folder, "list.html"), File.ReadAllText(Sample("list.html")).Replace("href=\"", "href=\"" + pages));
            return pages;
        })();

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts the lists server on a copy of the sample data, its own process as in use, and
        /// points the plug-in at it. (In the tests' process its listener stops taking requests once
        /// a window is open.) Disposing it stops it.
        /// </summary>
        public sealed class Server : IDisposable
        {
            public readonly string Data = Path.GetTempFileName();
            readonly Process Process;

            public Server()
            {
                var port = FreePort();
                File.Copy(Sample("lists.json"), Data, true);
                Process = Process.Start(new ProcessStartInfo("mono", $"ObsalinServer.exe {port} {Data}") { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
                App.ServerUrl = $"http://127.0.0.1:{port}/";
                WaitFor(() => Hk.GetSDLists().Result.Success);
            }

            public void Dispose() => Process.Kill();
        }

        /// <summary>
        /// Checks the list with that id in "Save to list" once the tree is filled.
        /// </summary>
        public static void CheckList(BrowserHostForm form, string listId)
        {
            WaitFor(() => Get<Sunny.UI.UIComboTreeView>(form, "SaveToList").Nodes.Count > 0);
            Run(() => Get<Sunny.UI.UIComboTreeView>(form, "SaveToList").Nodes.Descendants().First(n => n.Name == listId).Checked = true);
        }

        /// <summary>
        /// The plug-in for a new account, shown and started as the host does, on the sample list page.
        /// </summary>
        public static AppPlugin Open(string accountId, AppSettings cfg = null)
        {
            if (cfg != null) DashboardConfig.SaveSettingByAccount(new AppSession(accountId, "", cfg) { TargetLimit = 3 }, accountId);
            foreach (var code in Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(File.ReadAllText(Sample("codes.json"))))
                App.IsiListKode(1386, 301, code.Value, code.Key);
            var plugin = Run(() =>
            {
                var menu = new Host.FrmMenu();
                var created = new AppPlugin(new Account { Id = accountId, Code = "TEST" }, menu);
                created.FrmPlugin.UrlUtama = Pages + "list.html?category=";
                menu.Window = created.PluginForm();
                menu.Window.Show();
                created.Start();
                return created;
            });
            WaitFor(() => Get<AxLog>(plugin.FrmPlugin, "Log")?.Datas.Any(l => l.Message == ButtonTexts.Current.ReadyToStart) == true
                && Get<AxBrowser>(plugin.FrmPlugin, "Browser").WebView.CoreWebView2.Source != "about:blank");
            return plugin;
        }
    }
}
