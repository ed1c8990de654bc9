/*
 * Switches the work window between a running state and an idle state, and holds small helpers used
 * during a run. ContinueGetDetail locks the options, sets IsProcessing and IsStopScroll, turns on
 * both save timers and starts GetDetail. ShowIdleControls reverses all of that and saves the
 * session. ApplyFilterUrls hands the configured URL patterns to the browser, which blocks matching
 * requests.
 */
using Microsoft.Web.WebView2.Core;
using System;
using Sunny.UI;

namespace Obsalin
{
    public partial class BrowserHostForm : FrmWithCallBack
    {
        private void ContinueGetDetail()
        {
            BtnContinue.Visible = false;
            // Resumes only when LastProcess equals the value Module1.SERT yields here; otherwise
            // the only change is that BtnContinue is hidden.
            if (Session.LastProcess == Module1.SERT("", 2032586002))
            {
                Category.Enabled = false;
                LimitResults.Enabled = false;
                SaveToList.Enabled = false;
                BtnOtherOptions.Enabled = false;
                BtnActions.Enabled = false;
                Progres.Visible = true;
                BtnExportToExcel.Visible = false;
                Session.IsProcessing = true;
                // Both flags are true: the list stage counts as finished, and the run is live,
                // which GetDetail checks after each load.
                Session.IsStopScroll = true;
                BtnProses.Text = BaseConfig<ButtonTexts>.Current.Stop;
                BtnProses.Enabled = true;
                // The timers keep saving the session and sending leads while the details are read.
                timerSaveSetting.Enabled = true;
                timerSaveToDb.Enabled = true;
                GetDetail();
            }
        }

        private void HideWaitingIndicator()
        {
            TimerWaiting.Stop();
            Waiting.Visible = false;
            MainContainer.Panel2Collapsed = false;
        }

        private void ApplyFilterUrls()
        {
            if (!string.IsNullOrEmpty(Session.Cfg.FilterUrls))
            {
                string separator = Module1.SERT("斮", 1638098386);
                // Each piece becomes one pattern for InitFilterUrl, where * matches any text;
                // empty pieces are kept.
                var urls = Session.Cfg.FilterUrls.Split(separator, StringSplitOptions.None);
                Browser.InitFilterUrl(urls, CoreWebView2WebResourceContext.All);
            }
        }

        private void ShowIdleControls()
        {
            // Clearing IsProcessing also ends GetDetail's loop at its next check.
            Session.IsStopScroll = true;
            Session.IsProcessing = false;
            Category.Enabled = true;
            LimitResults.Enabled = true;
            SaveToList.Enabled = true;
            BtnAddList.Enabled = true;
            BtnRefreshList.Enabled = true;
            BtnOtherOptions.Enabled = true;
            BtnActions.Enabled = true;
            BtnProses.Text = BaseConfig<ButtonTexts>.Current.Start;
            BtnProses.Enabled = true;
            Progres.Visible = false;
            BtnExportToExcel.Visible = Result.Datas.Count > 0;
            timerSaveSetting.Enabled = false;
            timerSaveToDb.Enabled = false;
            Session.LastUpdate = DateTime.UtcNow;
            // Saves the flags and LastUpdate only; the grids' data is not copied into the session.
            SaveSession(false);
        }

        private void IncrementProgress()
        {
            // Progres.Maximum is the number of targets, set by GetDetail, so each lead added
            // advances the bar by one.
            Progres.Value += 1;
        }
    }
}
