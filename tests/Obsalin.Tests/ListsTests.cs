using MiniExcelLibs;
using Newtonsoft.Json.Linq;
using Obsalin;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static Obsalin.Tests.Ui;

namespace Obsalin.Tests
{
    public class ListsTests
    {
        [Fact]
        public async Task LeadsGoToTheCheckedListsInsertedThenUpdatedAndWithoutPhoneIgnored()
        {
            using var server = new Server();
            var plugin = Open(Guid.NewGuid().ToString());
            var form = plugin.FrmPlugin;
            var session = Get<AppSession>(form, "Session");
            var withPhone = new Lead { Name = "Toko", Phone = "0811", ExtId = "toko" };
            var withoutPhone = new Lead { Name = "Kedai", ExtId = "kedai" };
            // The empty id beside L1 is part of the case: the counts asserted below still grow by
            // one per lead sent.
            session.ListIds = new List<string> { "", "L1" };
            // With IsSaveOnlyHasPhone set, the lead without a phone is counted as ignored, so the
            // first save gives insert 1, update 0, ignored 1.
            session.Cfg.IsSaveOnlyHasPhone = true;
            Run(() => Get<AxScrape>(form, "Result").AddData(withPhone));
            Run(() => Get<AxScrape>(form, "Result").AddData(withoutPhone));

            form.SaveToMyObsaLin();
            Assert.Equal((1, 0, 1), (session.JmlInsert, session.JmlUpdate, session.JmlIgnored));
            Assert.Equal(2, withoutPhone.Progres);
            // Resetting Progres to 0 makes withPhone due for saving again. The counters keep the
            // first save's numbers, so (1,0,1) becomes (1,1,1): one update is added, and the
            // phoneless lead, still at Progres 2, is not counted again.
            withPhone.Progres = 0;
            withPhone.Name = "Toko Baru";
            form.SaveToMyObsaLin();
            Assert.Equal((1, 1, 1), (session.JmlInsert, session.JmlUpdate, session.JmlIgnored));
            Assert.Equal("Toko Baru", (string)JObject.Parse(File.ReadAllText(server.Data))["Leads"]["L1"].Single()["Name"]);

            // Refreshed, the tree shows the list now holding leads in green
            Run(() => Get<UISymbolButton>(form, "BtnRefreshList").PerformClick());
            WaitFor(() => Get<UIComboTreeView>(form, "SaveToList").Nodes.Descendants().Any(n => n.Name == "L1" && n.BackColor == Color.Green));
            // A fill replaces the groups that the tree holds
            await Run(() => form.SetDataList());
            Assert.Equal(new[] { "Customers(2)", "Prospects(1)" }, Run(() => Get<UIComboTreeView>(form, "SaveToList").Nodes.Cast<System.Windows.Forms.TreeNode>().Select(n => n.Text).ToArray()));
            Run(() => plugin.PluginForm().Close());
        }

        [Fact]
        public void RunSavedMidwayIsContinuedWithItsResultsAndLogs()
        {
            var account = Guid.NewGuid().ToString();
            var first = Open(account, new AppSettings { IntervalDetailMax = 1 });
            var session = Get<AppSession>(first.FrmPlugin, "Session");
            Run(() =>
            {
                Get<AxScrape>(first.FrmPlugin, "Result").AddData(new Lead { Name = "Toko Lama", ExtId = "lama", Progres = 2 });
                Get<AxLog>(first.FrmPlugin, "Log").AddData("", "saved line", "Info", false);
                session.Targets.Add(new LeadTarget("detail-2.html", "Kedai Sentosa", Pages + "detail-2.html", "DK-AG", ""));
                session.IsProcessing = session.IsStopScroll = true;
                // IsProcessing and IsStopScroll are set before SaveSession(true), and the window
                // is closed on the same UI call. The asserts below show that closing ends the run
                // while the stored settings still mark it as not completed.
                first.FrmPlugin.SaveSession(true);
                first.PluginForm().Close();
            });
            Assert.False(session.IsProcessing);
            var saved = DashboardConfig.LoadSettingByAccount(account);
            Assert.True(saved.IsLastSessionNotCompleted);
            Assert.Equal("Toko Lama", saved.Results.Single().Name);
            Assert.Equal(Pages + "detail-2.html", saved.Targets.Single().Url);

            // TestAnswer makes the stub's ShowAskDialog return yes without showing a window, so
            // the second Open continues the saved run unattended. LastDialog is cleared so the
            // wait below only sees the new Completed text.
            UIForm.TestAnswer = true;
            UIForm.LastDialog = null;
            var second = Open(account);
            WaitFor(() => UIForm.LastDialog == ButtonTexts.Current.Completed);
            // The resumed run keeps the saved result first and appends the lead read from the
            // saved target's detail page.
            Assert.Equal(new[] { "Toko Lama", "Kedai Sentosa" }, Get<AxScrape>(second.FrmPlugin, "Result").Datas.Select(l => l.Name));
            Assert.Contains(Get<AxLog>(second.FrmPlugin, "Log").Datas, l => l.Message == "saved line");
            // Once the run is finished, the stored not-completed flag is cleared, so a later open
            // offers no resume.
            Assert.False(DashboardConfig.LoadSettingByAccount(account).IsLastSessionNotCompleted);
            Run(() => second.PluginForm().Close());
        }

        [Fact]
        public void ExportWritesTheResultsAsRows()
        {
            var session = new AppSession("export", "", new AppSettings());
            session.Results.Add(new Lead { Name = "Toko", Phone = "0811", City = "Jakarta" });
            session.Results.Add(new Lead { Name = "Kedai", Phone = "0812" });
            // The grid is made straight from an AppSession on the UI thread, with no plug-in
            // window around it.
            var grid = Run(() => new AxScrape(session));
            var finished = false;
            grid.ExportFinish += () => finished = true;

            // The assertions right after rely on ExportFinish having fired and the file being
            // complete by the time ExportData returns.
            grid.ExportData();
            var rows = MiniExcel.Query<Lead>(grid.ExportFile).ToList();
            Assert.True(finished);
            Assert.Equal(new[] { "Toko", "Kedai" }, rows.Select(r => r.Name));
            // MiniExcel maps the written columns back onto Lead by name, which is how Phone and
            // City are read from the first row.
            Assert.Equal(("0811", "Jakarta"), (rows[0].Phone, rows[0].City));
        }

        [Fact]
        public async Task ListsWithTheServerDownLeaveTheTreeEmpty()
        {
            // FreePort gives a port that no server listens on, so the list request fails and
            // Success is false.
            App.ServerUrl = $"http://127.0.0.1:{FreePort()}/";
            Assert.False((await Hk.GetSDLists()).Success);
            var form = Run(() => new BrowserHostForm(new Account { Id = "down", Code = "T" }, new Host.FrmMenu()));
            // With the server down, the fill leaves the tree without any node, and the form is
            // still built for the given account.
            await Run(() => form.SetDataList(true));
            Assert.Equal(0, Run(() => Get<UIComboTreeView>(form, "SaveToList").Nodes.Count));
            Assert.Equal("down", form.Account.Id);
        }
    }
}
