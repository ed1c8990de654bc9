/*
 * Hosts a WebView2 browser next to the controls for one account's scraping session. On Shown, the
 * account's session is loaded, the log and result grids are added and the save timers are wired.
 * After that the AxBrowser is built. Its BrowserInitiated event reloads the session, fills the
 * controls, binds the grids to the session's lists and then calls RunScrapeAsync. The other
 * handlers toggle processing, continue an unfinished session, export, and copy option changes into
 * Session and Browser.Cfg. Closing the form calls Stop, which ends processing and disposes the
 * log, results, driver and browser.
 */
using AngleSharp.Html.Parser;
using Microsoft.Web.WebView2.Core;
using WebView2.DevTools.Dom;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Timers;
using System.Text.Json;
using TimerEx = System.Timers.Timer;

namespace Obsalin
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public partial class BrowserHostForm : FrmWithCallBack
    {
        public Account Account;
        public dynamic FrmMenu;

        /// <summary>
        /// ToolId is passed to the App calls in GetList, and ToolCode is stored on every LeadTarget
        /// created there.
        /// </summary>
        public int ToolId = 1386;
        public string ToolCode = "DK-AG";
        public string ToolName = "";
        public string UrlUtama = "";

        public int CountNewMessage = 0;
        private bool IsDevelopment = false;

        /// <summary>
        /// GetList tries selDataList before its other selector.
        /// </summary>
        string selContainerList = "";
        string selNoResultFound = "";
        string selCompany = "";
        string selDataList = "";
        int scroll = 1;

        AxLog Log;
        AxScrape Result;
        AxBrowser Browser;
        AppSession Session;
        WebView2DevToolsContext Driver;
        /// <summary>
        /// OnBrowserInitiated copies this from the session, and RunScrapeAsync reads it and then
        /// clears it.
        /// </summary>
        bool IsLastSessionNotCompleted = false;
        DateTime LastUpdateSession = DateTime.Now;
        /// <summary>
        /// GetList fills this so that each entry matches, by index, the element it returns.
        /// </summary>
        List<string> OuterHtmls = new List<string>();
        readonly HtmlParser Parser = new HtmlParser();

        /// <summary>
        /// 30000 ms is 30 seconds and 3000 ms is 3 seconds. Both timers start disabled, and
        /// RunScrapeAsync enables timerSaveSetting.
        /// </summary>
        readonly TimerEx timerSaveSetting = new TimerEx { Interval = 30000, Enabled = false };
        readonly TimerEx timerSaveToDb = new TimerEx { Interval = 3000, Enabled = false };

        private System.ComponentModel.IContainer components = null;
        private UISplitContainer MainContainer;
        private UITabControl Tab1;
        private TabPage TabProcess;
        private TabPage TabResult;
        private TabPage TabLogs;
        private UIButton BtnProses;
        private UICheckBox IsLoadImages;
        private UIButton BtnExportToExcel;
        private UILabel LblOptions;
        private UILabel LblLimitResults;
        private UITextBox LimitResults;
        private UILabel LblData;
        private UICheckBox IsDebug;
        private UIButton BtnActions;
        private UIProcessBar Progres;
        private UIButton BtnOtherOptions;
        private UIProgressIndicator Waiting;
        private System.Windows.Forms.Timer TimerWaiting;
        private UIComboBox Category;
        private UILabel LblCategory;
        private UIButton BtnContinue;
        private UILabel LblSaveToList;
        private UIComboTreeView SaveToList;
        private UISymbolButton BtnAddList;
        private UISymbolButton BtnRefreshList;
        private UIContextMenuStrip MnActions;
        private ToolStripMenuItem MnClearCache;
        private ToolStripMenuItem MnTest;

        public BrowserHostForm(Account account, dynamic frmMenu)
        {
            InitializeComponent();
            SetupForm(account, frmMenu);
        }

        /// <summary>
        /// Loads the account's session, puts the log and result grids into their tabs, wires the
        /// save timers, then sets up the browser that Start initialises.
        /// </summary>
        private void BrowserHostForm_Shown(object sender, EventArgs e)
        {
            // The session must be loaded first because the AxScrape grid below is built from it.
            Session = DashboardConfig.LoadSettingByAccount(Account.Id);
            Log = new AxLog();
            TabLogs.Controls.Add(Log);
            Result = new AxScrape(Session);
            Result.ExportFinish += new Action(frmExportToExcel_OnCompleted);
            Result.OpenUrlOnDoubleClick += new EventHandler<string>(OnResultOpenUrl);
            TabResult.Controls.Add(Result);
            // The session is written on the UI thread; the leads go to the lists from the pool
            timerSaveSetting.SynchronizingObject = this;
            // Once enabled, this writes the session every 30 seconds.
            timerSaveSetting.Elapsed += (s, a) => SaveSession(true);
            timerSaveToDb.Elapsed += OnTimerSaveToDb;
            TranslateForm();
            SetupBrowser();
        }

        private void BrowserHostForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Stop();
        }

        private void BtnProses_Click(object sender, EventArgs e)
        {
            // The same button starts the scrape when nothing is processing and stops it otherwise.
            if (Session.IsProcessing == false)
                StartScrape();
            else
            {
                StopScrape();
                AddLog(ButtonTexts.Current.StopByUser, ButtonTexts.Current.Info);
            }
        }

        private void BtnContinue_Click(object sender, EventArgs e)
        {
            Invoke(new Action(() =>
            {
                // The session is reloaded from storage, so in-memory changes not yet saved are
                // replaced.
                Session = DashboardConfig.LoadSettingByAccount(Account.Id);
                if (Session.IsLastSessionNotCompleted == true)
                {
                    IsLastSessionNotCompleted = false;
                    // The flag is cleared both on the form and in the session, and the session is
                    // saved at once, so it is not reported as unfinished again.
                    Session.IsLastSessionNotCompleted = false;
                    Session.IsContinue = true;

                    DashboardConfig.SaveSettingByAccount(Session, Account.Id);

                    // The old grid is stopped before it is replaced. The event handlers must be
                    // attached again because the earlier subscriptions belong to the discarded
                    // instance.
                    Result?.Stop();
                    Result = new AxScrape(Session);
                    TabResult.Controls.Clear();
                    TabResult.Controls.Add(Result);
                    Result.ExportFinish += new Action(frmExportToExcel_OnCompleted);
                    Result.OpenUrlOnDoubleClick += new EventHandler<string>(OnResultOpenUrl);
                    Result.LoadFromDb();
                    ResetCount();
                } else
                {
                    AddLog(ButtonTexts.Current.AllFinished, ButtonTexts.Current.Info);
                }
            }));
        }

        private void BtnExportToExcel_Click(object sender, EventArgs e)
        {
            Result.ExportData();
        }

        private void frmExportToExcel_OnCompleted()
        {
            ShowSuccessDialog(ButtonTexts.Current.ExportCompleted + " " + Result.ExportFile);
        }

        private void BtnRefreshList_Click(object sender, EventArgs e)
        {
            SaveToList.Nodes.Clear();
            SetDataList(true);
        }

        private void BtnActions_Click(object sender, EventArgs e)
        {
            BtnActions.ShowContextMenuStrip(MnActions, 0, BtnActions.Height);
        }

        private void MnTest_Click(object sender, EventArgs e)
        {
        }

        private void LimitResults_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the limit box acts like a click on the start/stop button. Handled keeps the
            // key from being processed further.
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                BtnProses_Click(this, e);
            }
        }

        private void LimitResults_TextChanged(object sender, EventArgs e)
        {
            // Only numeric text changes TargetLimit, so empty or non-numeric input keeps the
            // previous limit.
            if (string.IsNullOrEmpty(LimitResults.Text) == false)
                if (LimitResults.Text.IsNumber()) Session.TargetLimit = Convert.ToInt32(LimitResults.Text);
        }

        private void IsDebug_CheckedChanged(object sender, EventArgs e)
        {
            Session.IsDebug = IsDebug.Checked;
            // Browser is null until SetupBrowser has created it, so the change is then kept only
            // in the session.
            if (Browser != null)
                Browser.Cfg.IsDebug = IsDebug.Checked;
        }

        private void IsLoadImages_CheckedChanged(object sender, EventArgs e)
        {
            if (Browser != null)
            {
                Browser.Cfg.IsAllowImages = IsLoadImages.Checked;
                Browser.WebView.Reload();
            } 
        }

        private void TimerWaiting_Tick(object sender, EventArgs e)
        {
            Invoke(new Action(() =>
            {
                // The indicator moves one point per tick, so it takes 100 ticks. With the interval
                // from ShowWaiting that is about inSecond seconds.
                if (Waiting.Value < 100) Waiting.Value += 1;
                // At 100 the indicator resets, the timer stops and the indicator is hidden, which
                // ends one waiting period.
                if (Waiting.Value >= 100)
                {
                    Waiting.Value = 0;
                    TimerWaiting.Stop();
                    HideWaitingIndicator();
                }
            }));
        }

        private void OnBrowserInitiated()
        {
            try
            {
                Invoke(new Action(() =>
                {
                    Session = DashboardConfig.LoadSettingByAccount(Account.Id);
                    // The stored debug setting is overridden by whether a debugger is attached.
                    Session.IsDebug = Debugger.IsAttached;

                    IsLoadImages.Checked = Session.IsLoadImage;
                    // An empty stored category leaves the combo box as it is.
                    if (Session.Category != "") Category.SelectedValue = Session.Category;
                    IsDebug.Checked = Session.IsDebug;
                    LimitResults.Text = Session.TargetLimit.ToString();
                    Invalidate();

                    // The grids hold the session just loaded, so that each save writes what they show
                    Result.Datas = Session.Results;
                    Log.Datas = Session.Logs;
                    Result.AdaPerubahan = Log.AdaPerubahan = true;
                    ApplyFilterUrls();
                    // This must be set before RunScrapeAsync runs, because that method decides
                    // from it whether to ask about the old session.
                    IsLastSessionNotCompleted = Session.IsLastSessionNotCompleted;
                    RunScrapeAsync();
                }));
            }
            catch
            {

            }
        }

        private void OnResponseFiltered(object sender, ObsalinEventArgs e)
        {
        }

        private void OnResultOpenUrl(object sender, string e)
        {
            Browser.WebView.Source = new Uri(e);
        }

        private void OnTimerSaveToDb(Object source, System.EventArgs e)
        {
            try
            {
                // The timer is stopped during the save so that a slow save is not entered again
                // from the thread pool. The finally block restarts it even when the save throws,
                // and that exception is swallowed.
                timerSaveToDb.Stop();
                SaveToMyObsaLin();
            } catch
            {

            }
            finally
            {
                timerSaveToDb.Start();
            }
        }

        private void SetupBrowser()
        {
            // The catch writes the step as "-2) message", so the log shows whether setup failed
            // before or after the browser was created.
            int step = 0;
            try
            {
                step = 1;
                // Each account gets its own session folder, built from App.PathSessions,
                // Account.Code and Account.Id.
                string SessionFolder = App.PathSessions + Account.Code + "⍴" + Account.Id + "㷖";
                string CategoryId = GetCategoryId(Session.Category);
                string OpeningUrl = UrlUtama + "ᴦ" + CategoryId;

                // The browser and the driver are not started automatically; RunScrapeAsync starts
                // the driver later through InitDriver.
                ObsalinBrowserConfig cfg = new ObsalinBrowserConfig
                {
                    IsDefaultImageDetection = true,
                    SessionFolder = SessionFolder,
                    OpeningUrl = OpeningUrl,
                    AutoInitBrowser = false,
                    AutoInitDriver = false,
                    AutoOpenDevTools = false,
                    IsAllowImages = IsLoadImages.Checked,
                    DeleteFolderBeforeStart = false,
                    IsDebug = IsDebug.Checked
                };

                Browser = new AxBrowser(cfg);
                step = 2;

                // The handlers are attached before the WebView is placed in the panel, so no
                // browser event is missed.
                Browser.BrowserInitiated += new Action(OnBrowserInitiated);
                Browser.BrowserReady += new Action(OnBrowserReady);
                Browser.DriverInitiated += new Action(OnDriverInitiated);
                Browser.ResponseFiltered += new EventHandler<ObsalinEventArgs>(OnResponseFiltered);

                step = 3;
                MainContainer.Panel1.Controls.Add(Browser.WebView);

            } catch (Exception ex)
            {
                string message = $"-{step}) {ex.Message}";
                AddLog(message, ButtonTexts.Current.SetupBrowserFail);
            }
        }
        private void StopScrape()
        {
            Invoke(new Action(() =>
            {
                Session.IsProcessing = false;

                if (BtnProses.InvokeRequired) BtnProses.Invoke(new Action(() => BtnProses.Text = ButtonTexts.Current.Start));
                else BtnProses.Text = ButtonTexts.Current.Start;

                // The second panel is shown again, which undoes the collapse made by ShowWaiting.
                MainContainer.Panel2Collapsed = false;
                ShowIdleControls();
            }));
        }

        public void Stop()
        {
            Session.IsProcessing = false;

            // Teardown goes from the log and result grids to the driver and then to the browser
            // that hosts it.
            this.Log?.Stop();
            Result?.Stop();
            Driver?.DisposeAsync();
            Browser?.DisposeBrowser();
        }

        public void ResetCount()
        {
            CountNewMessage = 0;
        }

        /// <summary>
        /// A label not listed in the switch gives an empty id.
        /// </summary>
        private string GetCategoryId(string Category)
        {
            string CategoryId = "";
            switch (Category)
            {
                case "Ready Stock / Untuk Dijual":
                    CategoryId = "";
                    break;

                case "Pesanan Khas / Dibuat Atas Tempahan":
                    CategoryId = "";
                    break;

                case "Web Pembuat Referensi / Pandangan Ketiga":
                    CategoryId = "";
                    break;

                case "Kertas Putih / Makalah Teknologi":
                    CategoryId = "";
                    break;

                case "Perbandingan Harga / Sebutharga":
                    CategoryId = "";
                    break;

                case "Panel Perbincangan / Forum Perbincangan Online":
                    CategoryId = "";
                    break;
            }
            return CategoryId;
        }

        /// <summary>
        /// Collapses the options panel, shows the indicator and the continue button, and starts
        /// TimerWaiting. Its ticks advance the indicator until it is hidden again.
        /// </summary>
        public void ShowWaiting(int inSecond)
        {
            Invoke(new Action(() => {
                MainContainer.Panel2Collapsed = true;

                Waiting.Visible = true;
                // In debug mode the indicator starts at 100 and ticks every 10 ms, so the first
                // tick ends the wait.
                if (Browser.Cfg.IsDebug) Waiting.Value = 100;
                else Waiting.Value = 0;

                BtnContinue.BringToFront();
                BtnContinue.Visible = true;
                if (Browser.Cfg.IsDebug) TimerWaiting.Interval = 10;
                else TimerWaiting.Interval = 1000 * inSecond / 100;
                TimerWaiting.Start();
            }));
        }

        public void AddLog(string Message, string Category = "Info", bool AddToDebug = true)
        {
            // Before Shown creates the log grid, Log is null and the message is dropped.
            Log?.AddData(ToolName, Message, Category, AddToDebug);
        }

        public void TranslateForm()
        {
            ButtonTexts cfg = ButtonTexts.Current;

            LblCategory.Text = cfg.Category;
            LblLimitResults.Text = cfg.LimitResults;
            LblData.Text = cfg.Data;
            LblSaveToList.Text = cfg.SaveToList;
            LblOptions.Text = cfg.Options;

            IsDebug.Text = cfg.IsDebug;
            IsLoadImages.Text = cfg.IsLoadImages;
            BtnProses.Text = cfg.Start;
            BtnContinue.Text = cfg.Continue;
            BtnExportToExcel.Text = cfg.ExportToExcel;
            BtnOtherOptions.Text = cfg.OtherOptions;
            BtnActions.Text = cfg.Actions;
            MnClearCache.Text = cfg.ClearCache;
            MnTest.Text = cfg.Test;

            TabProcess.Text = cfg.Process;
            TabResult.Text = cfg.Results;
            TabLogs.Text = cfg.Logs;

            // The null checks cover the call from Shown, where the grids already exist, and any
            // earlier call, where they do not.
            Log?.Translate();
            Result?.Translate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
