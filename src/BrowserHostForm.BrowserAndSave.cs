/*
 * Event handlers of the work window for clearing the browser cache, reacting to the browser and
 * driver being ready, and storing the session and its leads. OnDriverInitiated polls the page
 * until it has HTML, then takes Browser.Driver and resumes either detail reading or list
 * scrolling, depending on the session flags. SaveSession stores the session for the account.
 * SaveToMyObsaLin sends each unsent lead to every chosen list and marks it sent with Progres = 2.
 * Each method catches its own errors and logs them with a step or index counter.
 */
using Obsalin.Shared;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Sunny.UI;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public partial class BrowserHostForm : FrmWithCallBack
    {
        private async void MnClearCache_Click(object sender, EventArgs e)
        {
            // The cache is cleared only after the user confirms. ClearCache returns the page it
            // was on, which is then reloaded; an empty result means nothing is reloaded.
            var confirmed = ShowAskDialog(Module1.SERT("ฺตผธซ๙บธบฑผ", 1347358329), Settings.Language.AreYouSureYouWantToContinue);
            
            if (confirmed)
            {
                var pageUrl = await WebView2Helper.ClearCache(Browser.WebView);
                if (!string.IsNullOrEmpty(pageUrl))
                {
                    UIMessageTip.ShowOk(BaseConfig<ButtonTexts>.Current.Successfully);
                    await Browser.NavigateAndWaitAsync(pageUrl);
                }
            }
        }

        /// <summary>
        /// Invoke runs the lambda on the UI thread and returns the Task it created, which the cast
        /// lets this method await.
        /// </summary>
        private async void OnBrowserReady()
        {
            try
            {
                // The lambda's task is awaited here, so that a failure after its first await reaches the catch
                await (Task)Invoke(new Func<Task>(async ()=>
                {
                    var doc = await Browser.WebView.CoreWebView2.GetDocumentElementAsync();
                    var src = await doc.GetOuterHtmlAsync();

                    // The whole outer HTML of the loaded page goes into the log.
                    AddLog(src);
                }));
            }
            catch (Exception lastError)
            {
                AddLog("Error in Ready " + lastError.Message, Module1.SERT("壣壔壔壉壔", 1914001574));
            }
        }

        async void OnDriverInitiated()
        {
            var step = 0;
            try
            {
                await (Task)Invoke(new Func<Task>(async()=>
                {
                    // The loop tries steps 1 to 9, one second apart. For example, HTML found at
                    // step 3 breaks out after about three seconds. After nine empty tries the code
                    // goes on anyway.
                    while (++step < 10)
                    {
                        await Task.Delay(1000);
                        AddLog("Try to get page " + step);
                        var doc = await Browser.WebView.CoreWebView2.GetDocumentElementAsync();
                        var src = await doc.GetOuterHtmlAsync();
 
                        if(!string.IsNullOrEmpty(src))
                            break;
                        
                    }

                    // The page is there: a run whose list is read goes on with the details, a run in progress with the list
                    Driver = Browser.Driver;
                    if (Session.IsStopScroll) ContinueGetDetail();
                    else if (Session.IsProcessing) ScrollAndNextPage();

                }));
            }
            catch (Exception lastError)
            {
                // step shows how many polls had run when the error happened.
                AddLog(string.Format("指纹浏览器初始化出错 {0} {1}", step, lastError.Message), Module1.SERT("\uECBC\uEC8B\uEC8B\uEC96\uEC8B", 476179705));
            }
        }

        public void SaveSession(bool SaveData = false)
        {
            var step = 0;
            try
            {
                // step is 1 while the data is copied and 2 while the session is saved, so the log
                // shows which part failed.
                step = 1;
                if (SaveData) Session.SetData(Result.Datas, Log.Datas);
                step = 2;
                // Records whether a run was still going at the time of saving.
                Session.IsLastSessionNotCompleted = Session.IsProcessing;
                DashboardConfig.SaveSettingByAccount(Session, Account.Id);
            }
            catch (Exception lastError)
            {
                AddLog(step + " :SaveSession " + lastError.Message, "ERROR");
            }
        }

        public void SaveToMyObsaLin()
        {
            var leadIndex = 0;
            try
            {
                // Runs on the timer's thread: a copy of the results, and each list waited on in turn
                foreach (var lead in Result.Datas.ToList().Where(x => x.Progres < 2))
                {
                    leadIndex++;
                    // A lead without a phone, when only leads with phones are saved, is counted as
                    // ignored but still gets Progres 2, so it is not tried again.
                    if (Session.Cfg.IsSaveOnlyHasPhone && string.IsNullOrEmpty(lead.Phone))
                    {
                        Session.JmlIgnored++;
                    }
                    else
                    {
                        // A group node of SaveToList carries no list id
                        foreach (var listId in Session.ListIds.Where(id => !string.IsNullOrEmpty(id)))
                        {
                            // A failed save returns at once, leaving this lead and the later ones
                            // below Progres 2. The next call therefore sends them again, to every
                            // list.
                            var res = Hk.SaveLead(listId, lead).Result;
                            if (res.Success is false) return;
                            // Counts are per list, so one lead sent to two lists adds two.
                            if (res.Data == "update") Session.JmlUpdate++;
                            else Session.JmlInsert++;
                        }
                    }
                    lead.Progres = 2;
                }
            }
            catch (Exception lastError)
            {
                AddLog(leadIndex + " :SaveToMyObsaLin " + lastError.Message, "ERROR");
            }
        }
    }
}
