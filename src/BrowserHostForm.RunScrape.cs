/*
 * Runs once the browser is initialised: it enables the controls and logs readiness. It goes
 * further only when the loaded session was left unfinished, in which case it asks the user. On
 * true, the grids are rebound to the saved lists and a member of the dynamic FrmMenu is called
 * with the account and result count. On false, paging is reset and targets, logs and results are
 * emptied. Both branches enable the 30-second session save and start the driver.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using Sunny.UI;

namespace Obsalin
{
    public partial class BrowserHostForm : FrmWithCallBack
    {
        /// <summary>
        /// This call site is static, so it is built on first use and then reused by every form
        /// instance.
        /// </summary>
        private static CallSite<Action<CallSite, object, Account, string>> AccountTextSite;

        private async void RunScrapeAsync()
        {
            BtnProses.Enabled = true;
            BtnActions.Enabled = true;
            AddLog(BaseConfig<ButtonTexts>.Current.ReadyToStart, Module1.SERT("躐躷躿躶", 1524403929), true);
            // With no unfinished session, the method returns here without starting the driver or
            // the save timer.
            if (!IsLastSessionNotCompleted)
            {
                return;
            }
            // The flag is cleared first so the question is asked only once.
            this.IsLastSessionNotCompleted = false;
            // A token in the SessionNotCompleted text is replaced with ToolName before the
            // question is shown.
            if (ShowAskDialog("", BaseConfig<ButtonTexts>.Current.SessionNotCompleted.Replace(Module1.SERT("ଖହଂଂଁଣଌ\u0B00ଈଐ", 1168051053), this.ToolName), UIStyle.Orange, true))
            {
                BtnContinue.Visible = true;
                Log.Datas = Session.Logs;
                Log.AdaPerubahan = true;
                Result.Datas = Session.Results;
                Result.AdaPerubahan = true;
                if (AccountTextSite == null)
                {
                    string name = Module1.SERT("料理哨把想湭畠帨烝", 489239749);
                    // The receiver is bound at runtime (None), while Account and the count string
                    // use their compile-time types. ResultDiscarded is set because the call's
                    // return value is not used.
                    CSharpArgumentInfo[] array = new CSharpArgumentInfo[3];
                    array[0] = CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null);
                    array[1] = CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null);
                    array[2] = CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null);
                    AccountTextSite = CallSite<Action<CallSite, object, Account, string>>.Create(Binder.InvokeMember(CSharpBinderFlags.ResultDiscarded, name, null, typeof(BrowserHostForm), array));
                }
                // This call is the same as a dynamic method call on FrmMenu with Account and the
                // result count as text; for example, 12 results pass "12".
                AccountTextSite.Target(AccountTextSite, this.FrmMenu, Account, this.Result.Datas.Count.ToString());
                timerSaveSetting.Enabled = true;
                await Browser.InitDriver("");
            }
            else
            {
                BtnContinue.Visible = false;
                // The page and scroll position go back to 1, and the fresh lists are bound to the
                // grids, so they show an empty session.
                Session.Page = 1;
                Session.ScrollKe = 1;
                Session.IsProcessing = false;
                Session.IsStopScroll = false;
                Session.Targets = new List<LeadTarget>();
                Session.Logs = new List<Log>();
                Session.Results = new List<Lead>();
                Log.Datas = Session.Logs;
                Log.AdaPerubahan = true;
                Result.Datas = Session.Results;
                Result.AdaPerubahan = true;
                Session.LastUpdate = DateTime.UtcNow;
                timerSaveSetting.Enabled = true;
                await Browser.InitDriver("");
            }
        }
    }

}
