/*
 * Reads the details of each target lead in turn. For each one it opens the lead's page, waits,
 * finds the name, address, photo and phone through selectors taken from the tool's code list, and
 * brings the phone numbers into the configured format. The lead is then added to the Results grid
 * unless a lead with the same ExtId is already there. Between leads it waits a random number of
 * seconds, and clearing Session.IsProcessing ends the loop at its next check. After the last
 * target it stops the run, gives the save timer up to about ten seconds to send the remaining
 * leads, reopens the last page and reports completion.
 */
#nullable disable
using Mapster;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using Sunny.UI;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using WebView2.DevTools.Dom;

namespace Obsalin;

public partial class BrowserHostForm : FrmWithCallBack
{
    /// <summary>
    /// Nothing awaits this async void method, so every error is caught below. i records the step
    /// reached, for the error log.
    /// </summary>
    public async void GetDetail()
    {
        var i = 0;
        Session.LastProcess = "";
        var url = "";
        try
        {
            i = 1;
            var processed = 0;
            var total = Session.Targets.Count;
            // The progress bar is a control, so it is set through Invoke, with one step per
            // target.
            Invoke(new Action(() =>
            {
                Progres.Maximum = total;
                Progres.Value = 0;
            }));
            i = 2;
            // The loop runs over a copy because Session.Targets loses items inside the loop, and
            // changing a list while enumerating it would throw.
            var list = Session.Targets.ToList();
            foreach (var tr in list)
            {
                if (Session.IsProcessing == false)
                    return;
                i = 3;
                // Mapster copies the target into a new Lead, so the fields written below do not
                // change the target itself.
                var dt = tr.Adapt<Lead>();
                processed = processed + 1;
                url = dt.Url;
                AddLog($"{BaseConfig<ButtonTexts>.Current.GetDetail} ke-{processed} dari {total}, {dt.Name}", "☓☴☼☵", true);
                await Browser.NavigateAndWaitAsync(dt.Url, 30_000);
                await Task.Delay(3_000);
                // Checked again after the load and the pause, so a stop during the wait ends the
                // loop before the page is read.
                if (Session.IsProcessing == false)
                    return;
                // Cleared so that these values come only from this page; the fallbacks at the end
                // fill them when nothing is found.
                dt.Name = null;
                dt.ExtId = null;
                if (IsDevelopment)
                {
                    App.IsiListKode(ToolId, 301, "", "캄캄캏캛");
                    App.IsiListKode(ToolId, 301, "", "컄컄캏캂캝캰컅컄캂캆캌캰캈캄캅캟캊캂캅캘컃캫캈캇캊캘캘컇컋컌캊캌캎캅캟컌컂캶캶컄캍캄캇캇캄캜캂캅캌컆캘캂캉캇캂캅캌컑컑캏캂캝컄캊컄캛캙캎캈캎캏캂캅캌컆캘캂캉캇캂캅캌컑컑캏캂캝컄캏캂캝캰컅컄캏캂캝캰캅캄캟컃컅컄컄캂컂컋캊캅캏컋컅컄캏캂캝캶캶컋캗컋컄컄캏캂캝캰캈캄캅캟캊캂캅캘컃캟캎캓캟컃컂컇컋컌䈈ꭒㇱ컌컂캶");
                    App.IsiListKode(ToolId, 301, "", "캄캅캟캃캇캏캅캅캇캂캋캅캄");
                    App.IsiListKode(ToolId, 301, "", "캅캄캘캂캏캃캄캇캇캄캜캂캅캌컆캘캂캉캇캂캅캇캂캋캅캄");
                }
                // ProsesCode returns the value registered for the code, or the code itself when
                // none is registered.
                var selAddress = App.ProsesCode(ToolId, "컄컄캏캂캝캰컅컄캂캆캌캰캈캄캅캟캊캂캅캘컃캫캈캇캊캘캘컇컋컌캊캌캎캅캟컌컂캶캶컄캍캄캇캇캄캜캂캅캌컆캘캂캉캇캂캅캌컑컑캏캂캝컄캊컄캛캙캎캈캎캏캂캅캌컆캘캂캉캇캂캅캌컑컑캏캂캝컄캌캅캟컌컂캶캶컋캗컋컄컄컌컂컋컄컄캏کٴⲐ䈈");
                var selName = App.ProsesCode(ToolId, "μμἰὀὸἰ");
                var selPhoto = App.ProsesCode(ToolId, "⁹⁛⁊⁺⁛⁊\u205F⁗⁒\u2061\u206E⁖⁑⁊⁑");
                var selPhone = App.ProsesCode(ToolId, "ἰᾫᾄ὏ὃἴἷ῍");
                i = 6;
                await Task.Delay(3_000);

                // Which elements exist decides the path. If the name is found, the page is read
                // directly. Otherwise, if a company element is found, its link is followed. If
                // neither is found, only the name, address and phone are read.
                var nameElement = await Driver.FindElementSafe(selName, true);
                if (nameElement is not null)
                {
                    var addressElement = await Driver.FindElementSafe(selAddress, true);
                    if (addressElement is not null)
                    {
                        dt.Address = await addressElement.GetInnerTextAsync();
                        // City is the text after the last '-' of the address, untrimmed. For
                        // example, "Jl. Merdeka 5 - Bandung" gives " Bandung"; an address without
                        // '-' becomes its own city.
                        var tmpArr = dt.Address.Split('-');
                        dt.City = tmpArr.Last();
                    }
                    i = 12;
                    var urlEnd = dt.Url.Split("", StringSplitOptions.None).Last();
                    dt.ExtId = urlEnd.Split("ᨇ", StringSplitOptions.None).Last();

                    i = 14;
                    var nameNode = await Driver.FindElementSafe(selName, true);
                    if (nameNode is not null)
                    {
                        await nameNode.ScrollIntoViewIfNeededAsync(null);
                        dt.Name = await nameNode.GetInnerTextAsync();
                        // Newlines become spaces so that the name fits on one grid row.
                        dt.Name = dt.Name.Replace('\n', ' ');
                        dt.Name = dt.Name.ReplaceByEmpty("╲차嚋");
                    }

                    i = 15;
                    var photoElement = await Driver.FindElementSafe(selPhoto, true);
                    if (photoElement is not null)
                    {
                        dt.Photo = await photoElement.GetAttributeAsync("쏘쏙쏈");
                    }

                    i = 16;
                    var phoneElement = await Driver.FindElementSafe(selPhone, true);
                    if (phoneElement is not null)
                    {
                        // The attribute is read first; when it is absent (null), the element's
                        // visible text is used instead.
                        var phoneText = await phoneElement.GetAttributeAsync("ﳪﳰﳧﳤ");
                        if (phoneText == null)
                            phoneText = await phoneElement.GetInnerTextAsync();

                        dt.Phone = phoneText.ReplaceByEmpty("", "᜵");
                    }

                    var phoneFormat = StringHelper.GetBetween(Session.Cfg.PhoneFormat, "⌦", "ﻷ");
                    i = 17;
                    if (string.IsNullOrEmpty(dt.Phone) == false)
                    {
                        // When the number does not already match the pattern built around
                        // phoneFormat, the characters the built regex matches are removed and
                        // phoneFormat is put in front.
                        if (Regex.IsMatch(dt.Phone, @"\D\(" + phoneFormat + "ꩌꩮ" + phoneFormat) == false)
                        {
                            var numFilter = "奷夀奷奏奐" + phoneFormat.Replace("ᵪ", "").Length + "\uDE5B";
                            dt.Phone = Regex.Replace(dt.Phone, numFilter, "");
                            dt.Phone = phoneFormat + dt.Phone;
                        }
                        dt.Phone = dt.Phone.ReplaceByEmpty("យ", "턕", "ୃ", "\uD90B", "\uF467", "談");
                        var prefixFilter = "욻" + phoneFormat;
                        dt.Phone = Regex.Replace(dt.Phone, prefixFilter, "맚");
                    }

                    i = 18;
                    // Phone2 is never read from the page in this method, so it comes from the
                    // target; it goes through the same steps as Phone.
                    if (string.IsNullOrEmpty(dt.Phone2) == false)
                    {
                        if (Regex.IsMatch(dt.Phone2, @"\D\(" + phoneFormat + "싾시" + phoneFormat) == false)
                        {
                            var numFilter = "ￎﾹￎ\uFFF6￩" + phoneFormat.Replace("햫", "").Length + "䩱";
                            dt.Phone2 = Regex.Replace(dt.Phone2, numFilter, "");
                            dt.Phone2 = phoneFormat + dt.Phone2;
                        }
                        dt.Phone2 = dt.Phone2.ReplaceByEmpty("ﮤ", "殧", "돻", "䊜", "ឋ", "묉");
                        var prefixFilter = "ﭽ" + phoneFormat;
                        dt.Phone2 = Regex.Replace(dt.Phone2, prefixFilter, "쑀");
                    }
                }
                else
                {
                    await Driver.EvaluateFunctionAsync("");
                    var companyElement = await Driver.FindElementSafe(selCompany, true);
                    if (companyElement is not null)
                    {
                        i = 7;
                        await companyElement.ScrollIntoViewIfNeededAsync(null);
                        // The link's value gives ExtId, which is its last part after the
                        // separator, and the page to open next.
                        var detailUrl = await companyElement.GetAttributeAsync<string>("腒腈腟腜");
                        dt.ExtId = detailUrl.Split("⥷", StringSplitOptions.None).Last();
                        i = 77;
                        // The detail page gets the same wait as the first one: up to 30 s for the
                        // load, then 3 s more.
                        await Browser.NavigateAndWaitAsync(detailUrl, 30_000);
                        await Task.Delay(3_000);

                        var detailAddress = await Driver.FindElementSafe(selAddress, true);
                        if (detailAddress is not null)
                        {
                            dt.Address = await detailAddress.GetInnerTextAsync();
                            var tmpArr = dt.Address.Split('-');
                            dt.City = tmpArr.Last();
                        }
                        i = 12;
                        i = 14;
                        var detailName = await Driver.FindElementSafe(selName, true);
                        if (detailName is not null)
                        {
                            await detailName.ScrollIntoViewIfNeededAsync(null);
                            dt.Name = await detailName.GetInnerTextAsync();
                            dt.Name = dt.Name.Replace('\n', ' ');
                        }

                        i = 15;
                        var detailPhoto = await Driver.FindElementSafe(selPhoto, true);
                        if (detailPhoto is not null)
                        {
                            dt.Photo = await detailPhoto.GetAttributeAsync("並丧丶");
                        }

                        i = 16;
                        var detailPhone = await Driver.FindElementSafe(selPhone, true);
                        if (detailPhone is not null)
                        {
                            var phoneAttr = await detailPhone.GetAttributeAsync("粘粂粕粖");
                            dt.Phone = phoneAttr.ReplaceByEmpty("ժջղԤԵ", "絒");
                        }

                        var phoneFormat = StringHelper.GetBetween(Session.Cfg.PhoneFormat, "浔", "뿞");
                        i = 17;
                        if (string.IsNullOrEmpty(dt.Phone) == false)
                        {
                            if (Regex.IsMatch(dt.Phone, @"\D\(" + phoneFormat + "跨跊" + phoneFormat) == false)
                            {
                                var numFilter = "蹓踤蹓蹫蹴" + phoneFormat.Replace("耆", "").Length + "屸";
                                dt.Phone = Regex.Replace(dt.Phone, numFilter, "");
                                dt.Phone = phoneFormat + dt.Phone;
                            }
                            dt.Phone = dt.Phone.ReplaceByEmpty("ᗟ", "⢖", "폫", "⩦", "鴮", "㗷");
                            var prefixFilter = "쬅" + phoneFormat;
                            dt.Phone = Regex.Replace(dt.Phone, prefixFilter, "\u0B8B");
                        }

                        i = 18;
                        if (string.IsNullOrEmpty(dt.Phone2) == false)
                        {
                            if (Regex.IsMatch(dt.Phone2, @"\D\(" + phoneFormat + "莝莿" + phoneFormat) == false)
                            {
                                var numFilter = "\\D\\(" + phoneFormat.Replace("ᆮ", "").Length + "흎";
                                dt.Phone2 = Regex.Replace(dt.Phone2, numFilter, "");
                                dt.Phone2 = phoneFormat + dt.Phone2;
                            }
                            dt.Phone2 = dt.Phone2.ReplaceByEmpty("톃", "\uF6F6", "㋦", "騹", "嗵", "ꍹ");
                            var prefixFilter = "\uDD1C" + phoneFormat;
                            dt.Phone2 = Regex.Replace(dt.Phone2, prefixFilter, "圚");
                        }
                    }
                    else
                    {
                        // Neither the name nor the company element was found, so City and ExtId
                        // are not set here; ExtId is filled by the fallback below.
                        var detailName = await Driver.FindElementSafe(selName, true);
                        if (detailName is not null)
                        {
                            var nameText = await detailName.GetInnerTextAsync();
                            dt.Name = nameText.ReplaceByEmpty("憧製\u125E");
                        }

                        var detailAddress = await Driver.FindElementSafe(selAddress, true);
                        if (detailAddress is not null)
                        {
                            dt.Address = await detailAddress.GetInnerTextAsync();
                        }

                        var detailPhone = await Driver.FindElementSafe(selPhone, true);
                        if (detailPhone is not null)
                        {
                            await detailPhone.ScrollIntoViewIfNeededAsync(null);
                            var detailPhoneTxt = await detailPhone.GetInnerTextAsync();
                            dt.Phone = detailPhoneTxt.ReplaceByEmpty("", "扨");
                        }
                    }
                }

                i = 21;
                if (string.IsNullOrEmpty(dt.Phone) == false)
                {
                    // FormatPhone gives the final form from the configured PhoneFormat and
                    // FilterPhoneInitial.
                    dt.Phone = StringHelper.FormatPhone(dt.Phone.ReplaceFirst("▨▥▢", ""), Session.Cfg.PhoneFormat, Session.Cfg.FilterPhoneInitial);
                }
                if (string.IsNullOrEmpty(dt.Phone2) == false)
                {
                    dt.Phone2 = StringHelper.FormatPhone(dt.Phone2.ReplaceFirst("鬌鬁鬆", ""), Session.Cfg.PhoneFormat, Session.Cfg.FilterPhoneInitial);
                }
                // Duplicates collapse here. Phone "0812" with Phone2 "0812" leaves Phone2 null.
                // Phone "" with Phone2 "0812" moves the number up: Phone becomes "0812" and Phone2
                // becomes null.
                if (dt.Phone == dt.Phone2)
                    dt.Phone2 = null;
                if (string.IsNullOrEmpty(dt.Phone))
                {
                    dt.Phone = dt.Phone2;
                    dt.Phone2 = null;
                }

                i = 22;
                if (string.IsNullOrEmpty(dt.Name))
                {
                    dt.Name = "";
                }
                // ExtId falls back from the page's id to the phone, then the name, then "". Two
                // leads with none of these both get "", so the second one counts as a duplicate.
                if (string.IsNullOrEmpty(dt.ExtId))
                {
                    dt.ExtId = dt.Phone;
                    if (string.IsNullOrEmpty(dt.ExtId))
                    {
                        dt.ExtId = dt.Name;
                        if (string.IsNullOrEmpty(dt.ExtId))
                            dt.ExtId = "";
                    }
                }

                // A duplicate is logged and removed from the targets but not added, and the
                // progress bar is not advanced for it, so the bar can stop short of its maximum.
                if (Result.Datas.Where(t => t.ExtId?.Equals(dt.ExtId) == true).FirstOrDefault() != null)
                {
                    AddLog($"{i}. duplikat - {dt.Url} - {BaseConfig<ButtonTexts>.Current.DuplicateData}", "馑馶馾馷", true);
                    Session.Targets.RemoveAll(t => t?.ExtId == dt.ExtId);
                }
                else
                {
                    dt.Country = "";
                    dt.Category = Session.Category;
                    i = 19;
                    // Removes every target with this ExtId from Session.Targets; the loop itself
                    // continues over its copy.
                    Session.Targets.RemoveAll(t => t?.ExtId == dt.ExtId);

                    if (string.IsNullOrEmpty(dt.ExtId) == false)
                    {
                        dt.Tool = ToolCode;
                        Result.AddData(dt);
                    }
                    else
                    {
                        Result.AddData(dt);
                    }
                    Session.LastUpdate = DateTime.UtcNow;
                    // The session is saved after each added lead, and the menu shows the new
                    // result count.
                    SaveSession(false);
                    FrmMenu.SetCounter(Account, Result.Datas.Count.ToString());
                    i = 20;
                    // IncrementProgress changes a control, so it runs through Invoke.
                    Invoke(new Action(IncrementProgress));
                    i = 21;
                    if (Session.IsDebug)
                        AddLog(JsonConvert.SerializeObject(dt), "⇤⇃⇋⇂", true);
                    if (Session.IsProcessing == false)
                        return;
                }
                i = 22;
                // The wait is in seconds: a value of 5 is shown by ShowWaiting and then awaited as
                // 5000 ms.
                var nextWait = new RandomGenerator().RandomNumber(Session.Cfg.IntervalDetailMin, Session.Cfg.IntervalDetailMax);
                ShowWaiting(nextWait);
                await Task.Delay(nextWait * 1000);
            }

            i = 23;
            StopScrape();
            timerSaveSetting.Enabled = false;
            Session.LastProcess = "";
            Session.LastUpdate = DateTime.UtcNow;
            SaveSession(false);

            i = 24;
            // StopScrape stopped the timers: the leads not yet sent still go to the lists meanwhile
            timerSaveToDb.Enabled = true;
            var delayRetry = 10000;
            var totalRetry = 0;
            // Up to delayRetry / 100 = 100 rounds of 100 ms, which is about ten seconds. The wait
            // ends early once every lead has Progres 2.
            while (totalRetry < delayRetry / 100 && Result.Datas.Count(x => x.Progres < 2) > 0)
            {
                await Task.Delay(100);
                totalRetry = totalRetry + 1;
            }

            i = 25;
            // url still holds the last lead's page. Navigate is not awaited here.
            Browser.WebView.CoreWebView2.Navigate(url);
            var completeMsg = BaseConfig<ButtonTexts>.Current.Completed;
            AddLog(completeMsg, "\uEAA2\uEA85\uEA8D\uEA84", true);
            ShowSuccessDialog(completeMsg, false);
        }
        catch (Exception ex)
        {
            // The step number in the message shows where the error happened, and StopScrape ends
            // the run.
            AddLog($"{i} - {ex.Message}", "瑀瑷瑷瑪瑷", true);
            StopScrape();
        }
    }
}
