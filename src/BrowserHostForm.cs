/*
 * Starts a scraping run from the form. It checks that a target list is chosen, copies the
 * category, result limit and option checkboxes into Session, clears the log, the results and the
 * target list, locks the input controls and turns the process button into a Stop button. It then
 * starts the save timers, saves the session and awaits the browser driver's setup. On an exception
 * it logs the number of the last step reached and ends the run through StopScrape.
 */
using AngleSharp.Html.Parser;
using Obsalin;
using Obsalin.Shared;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Forms;
using Mapster;
using Microsoft.CSharp.RuntimeBinder;
using Sunny.UI;
using WebView2.DevTools.Dom;
using Task = System.Threading.Tasks.Task;

namespace Obsalin;


public partial class BrowserHostForm : FrmWithCallBack

{
    /// <summary>
    /// Because the method is async void, no caller can catch its exceptions, so the catch block
    /// below is where every failure is handled.
    /// </summary>
    async void StartScrape()
    {
        // Records the stage reached so the error log shows where a failure happened.
        int step = 0;
        try
        {
            step = 1;
            if (string.IsNullOrEmpty(SaveToList.Text))
            {
                ShowWarningDialog(BaseConfig<ButtonTexts>.Current.SelectListBeforeStart);
                return;
            }
            
            step = 2;
            // Stays disabled until the driver is ready, so a second click cannot start another run
            // meanwhile.
            BtnProses.Enabled = false;
            step = 3;
            // The 'unlimited' word is replaced before the limit is read
            if (LimitResults.Text == "誘致")
                LimitResults.Text = "9999";
            Session.Category = Category.Text;
            // Convert.ToInt32 throws on text that is not a whole number, which the catch logs
            // under step 3 before stopping the run.
            Session.TargetLimit = Convert.ToInt32(LimitResults.Text);
            Session.IsDebug = IsDebug.Checked;
            Session.IsLoadImage = IsLoadImages.Checked;
        
            step = 4;
            Session.LastProcess = "";
            AddLog(BaseConfig<ButtonTexts>.Current.Starting, "INIT", true);
        
            FrmMenu.Start(Account, "_");
            
            Log.ClearData();
            Result.ClearData();
        
            Session.Targets.Clear();
            
            Session.SearchKeyword = "";

            
            Session.Category = Category.Text;
            Session.TargetLimit = Convert.ToInt32(LimitResults.Text);
            // Checked tree nodes at any depth are collected, with their Name values going to
            // ListIds and their Text values going to ListIdsStr below.
            Session.ListIds = SaveToList.Nodes.Descendants().Where(n=> n.Checked).Select(n=>n.Name)
                .ToList();
            
            Session.ListIdsStr = SaveToList.Nodes.Descendants().Where(n=> n.Checked).Select(n=>n.Text)
                .ToList();
            
            Session.IsDebug = IsDebug.Checked;
            Category.Enabled = false;
            LimitResults.Enabled = false;
            SaveToList.Enabled = false;
            BtnAddList.Enabled = false;
            BtnRefreshList.Enabled = false;
            BtnOtherOptions.Enabled = false;
            BtnActions.Enabled = false;
            Progres.Visible = false;
            BtnExportToExcel.Visible = Result.Datas.Count > 0;
            

            Session.Page = 1;
            Session.ScrollKe = 1;
            Session.IsProcessing = true;
            Session.IsStopScroll = false;

            BtnProses.Text = BaseConfig<ButtonTexts>.Current.Stop;
            Session.JmlInsert = Session.JmlUpdate = Session.JmlIgnored = 0;
            
            step = 5;
            timerSaveSetting.Enabled = timerSaveToDb.Enabled = true;

            Session.LastUpdate = DateTime.UtcNow;
            SaveSession();
            
            step = 6;
            await Browser.InitDriver();
            // The run is on: the button, now Stop, takes clicks again
            BtnProses.Enabled = true;

        }
        catch (Exception ex)
        {
            // The message is prefixed with the step number, for example "6-" followed by the
            // exception text when driver setup fails.
            AddLog($"{step}-{ex.Message}", "ERR", true);
            StopScrape();
        }
    }

}
