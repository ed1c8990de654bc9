/*
 * Runs one pass of scrolling the results list in the embedded browser and, when a page is full,
 * moves to the next page; each pass ends by calling itself again until Session.IsStopScroll is
 * set. A pass waits a random interval, checks the page for a no-result element, an end-of-list
 * marker and the scroll cap, then scrolls loaded items into view until TargetLimit items are
 * visible. It then reads the targets through GetList and chooses between stopping, opening the
 * next page or scrolling again. A stopped list hands over to GetDetail, and a stopped run goes
 * through StopScrape. Passes share their state through Session (ScrollKe, Page, IsStopScroll,
 * IsProcessing, Targets) and the form's scroll and selDataList fields.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Sunny.UI;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public partial class BrowserHostForm : FrmWithCallBack
    {
        /// <summary>
        /// Declared async void, so no caller can await it; each pass starts the next with an
        /// unawaited call at its end, and the catch keeps a failing pass from going further.
        /// </summary>
        public async void ScrollAndNextPage()
        {
            // step holds the last stage reached, so the catch log can show where a pass failed.
            int step = 0;

            try
            {
                step = 1;

                Session.LastProcess = Module1.SERT("઼ઌઝ\u0A80ઃઃમઁઋડઊગછિ\u0A8Eઈઊ", 2076510959);

                if (IsDevelopment)
                {
                    App.IsiListKode(ToolId, 301, Module1.SERT("鉰鉰鉧鉧鉹鉰鉰鉢鉹鉲鉵鉶鉞鉻鉱鉱鉮鉰鉭鉻鉍鉺鉹鉡鉥鉤鉼鉠鉧鉥鉚鉱鉲", 334079559), Module1.SERT("懘懸懸懷懘偭懞懟憦懡懹懑懃懎懎憚憤憆懎憏憞憉懃應懋", 1877032686));
                    App.IsiListKode(ToolId, 301, Module1.SERT("桢栒栖栓栓槟柤柤株栛栎栙桚栓栒栚枤材栌枛枸杜杅栞柋柒栿枛栟栗栚栿栖栐栚栳", 769232688), Module1.SERT("汣汅汉檣檛橛檘檞檘櫜檠櫗檍汜汤汘檥檗檓檓橋檝檙汇檗檗樍汜櫤檪檟檃汎檀檏橏檏檀檍檁檙檣欂氠", 336115443));
                }

                // listSelector is used below for the limit and pager elements; selDataList is kept
                // on the form for counting the visible items.
                var listSelector = App.ProsesCode(ToolId, Module1.SERT("", 1800227829));
                selDataList = App.ProsesCode(ToolId, Module1.SERT("", 875471325));

                step = 2;

                // Once scrolling is stopped, the wait and page checks are skipped and the pass
                // goes straight to reading the list.
                if (!Session.IsStopScroll)
                {
                    step = 3;

                    // RandomNumber includes both ends, so with IntervalListMin 3 and
                    // IntervalListMax 5 the wait is 3, 4 or 5 seconds, that is 3000 to 5000 ms.
                    var delay = new RandomGenerator().RandomNumber(Session.Cfg.IntervalListMin, Session.Cfg.IntervalListMax);
                    ShowWaiting(delay); await Task.Delay(delay * 1000);

                    step = 6;

                    // ask noResult
                    var noResult = await Driver.FindElementSafe(selNoResultFound, true);
                    // A visible no-result element ends the whole run, not just the scrolling, and
                    // returns before any list is read.
                    if (null != noResult)
                    {
                        step = 7;

                        // reached limit
                        StopScrape();
                        AddLog(BaseConfig<ButtonTexts>.Current.NoResultStop, Module1.SERT("ᬘᬿᬷᬾ", 1482038097), true);
                        ShowWarningDialog(BaseConfig<ButtonTexts>.Current.NoResultStop, false);
                        return;
                    }

                    step = 8;

                    // The first visible match; when the attribute read from it holds the end
                    // marker, the list is read once more and detail fetching begins.
                    var limit = await Driver.FindElementSafe(listSelector, true);
                    if (null != limit)
                    {
                        var attr = await limit.GetAttributeAsync(Module1.SERT("㍄㍋㍆㍔㍔", 1251226407));
                        if (attr?.Contains(Module1.SERT("ہیۖۄۇۉۀہ", 377882277)) == true)
                        {
                            step = 9;

                            Session.IsStopScroll = true;
                            AddLog(BaseConfig<ButtonTexts>.Current.ReachedLimitList, Module1.SERT("ⅼ⅛⅓⅚", 690168117), true);

                            await GetList();
                            GetDetail();
                            return;
                        }
                    }

                    step = 10;

                    // ScrollKe counts passes on the current page and is reset to 1 on each new
                    // page, so this cap applies per page and trips at 1001.
                    if (Session.ScrollKe > 1000)
                    {
                        step = 11;

                        Session.IsStopScroll = true;
                        AddLog(string.Format(Module1.SERT("", 1679672139), BaseConfig<ButtonTexts>.Current.ReachedLimitScroll, Session.ScrollKe), Module1.SERT("中上丂下", 897601124), true);

                        await GetList();
                        GetDetail();
                        return;
                    }

                    // A run stopped during the wait leaves this pass without scrolling and without
                    // calling itself again.
                    if (!Session.IsProcessing) return;

                    step = 12;

                    if (null != limit)
                    {
                        await limit.ScrollIntoViewIfNeededAsync();
                    }
                }

                step = 13;

                // get_list
                var dataList = await GetList();
                var totalData = dataList.Count;
                if (totalData > 0)
                {
                    // The visible items are counted again on each turn because a scroll can load
                    // more; the loop stops once TargetLimit items are visible, e.g. with
                    // TargetLimit 50 and 50 visible the remaining elements are not scrolled.
                    foreach (var elementData in dataList)
                    {
                        // Get the list's items
                        var listItems = await Driver.FindElementsSafe(selDataList, true);
                        if (listItems.Length < Session.TargetLimit)
                        {
                            await elementData.ScrollIntoViewIfNeededAsync();
                            // The one-second wait gives the page time to load what the scroll
                            // brought in.
                            await Task.Delay(1000); // delay
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                if (Session.IsDebug)
                {
                    AddLog(string.Format(Module1.SERT("", 1155040258), scroll, Session.Targets.Count), Module1.SERT("玓玜玏玐", 217425551), true);
                }

                step = 14;

                if (totalData > 0)
                {
                    step = 15;

                    // GetList runs again after the scrolling above, so its effect on Targets
                    // covers the items loaded there; the returned list is not used.
                    await GetList();

                    if (!Session.IsProcessing) return;

                    step = 16;

                    // scroll-to-view last element
                    var last = dataList.LastOrDefault();
                    if (null != last)
                    {
                        await last.ScrollIntoViewIfNeededAsync();
                    }

                    step = 17;

                    // limit target scrape
                    if (Session.Targets.Count >= Session.TargetLimit)
                    {
                        Session.IsStopScroll = true;
                        AddLog(string.Format(Module1.SERT("", 295555168), BaseConfig<ButtonTexts>.Current.ReachedLimitTarget, Session.TargetLimit, BaseConfig<ButtonTexts>.Current.Data), Module1.SERT("시싻싳싺", 1120649877), true);
                        GetDetail();
                        return;
                    }

                    step = 18;

                    int delay;
                    var pageElements = await Driver.FindElementsSafe(listSelector, true);
                    // The second listSelector match is treated as the pager; its attribute marker
                    // means there is no further page, and detail fetching begins.
                    if (pageElements?.Length > 1)
                    {
                        step = 19;

                        var pageAttr = await pageElements[1].GetAttributeAsync(Module1.SERT("㋵㋧㋩㋿㌇㌃㌆㌆㌑㌇", 453044850));
                        if (pageAttr?.Contains(Module1.SERT("ল৺ৱ৯ৢ৳৵৲", 650487402)) == true)
                        {
                            Session.IsStopScroll = true;
                            GetDetail();
                            return;
                        }
                    }

                    // next page
                    step = 20;

                    // A pass that read 20 or more items moves to the next page; with fewer, the
                    // page is still growing, so the next pass scrolls again with ScrollKe one
                    // higher.
                    if (totalData >= 20)
                    {
                        Session.Page = Session.Page + 1;
                        Session.ScrollKe = 1;

                        step = 21;

                        // The link is looked up inside the pager and stays null when fewer than
                        // two pager elements exist.
                        var nextpage = pageElements?.Length > 1 ? await pageElements[1].QuerySelectorAsync(Module1.SERT("Ҹ", 1253901529)) : null;
                        if (null != nextpage)
                        {
                            step = 22;
                            delay = new RandomGenerator().RandomNumber(Session.Cfg.IntervalNextPageMin, Session.Cfg.IntervalNextPageMax);
                            ShowWaiting(delay); await Task.Delay(delay * 1000);

                            // Checked again after the wait, since the user may have stopped the
                            // run during it.
                            if (!Session.IsProcessing) return;

                            step = 23;
                            AddLog(string.Format(Module1.SERT("", 410548838), BaseConfig<ButtonTexts>.Current.GoToPage, Session.Page), Module1.SERT("洳洔洜洕", 1323199866), true);
                            await nextpage.EvaluateFunctionAsync<string>(Module1.SERT("⾧\u2FE2⿿⿼\u2FE2⾧\u2FEC⾱⾡⾰⾭⾮⾮⾋⾬⾶⾭⾔⾫⾧⾵\u2FEA\u2FEB", 680603586));
                            await nextpage.EvaluateFunctionAsync<string>(Module1.SERT("", 907067228));
                            // Both scroll and Session.ScrollKe restart at 1 for the new page, and
                            // a second random wait lets that page load before the next pass.
                            scroll = 1; // reset scroll
                            step = 24;

                            // next page
                            delay = new RandomGenerator().RandomNumber(Session.Cfg.IntervalNextPageMin, Session.Cfg.IntervalNextPageMax);
                            ShowWaiting(delay); await Task.Delay(delay * 1000);
                        }
                        else
                        {
                            AddLog(BaseConfig<ButtonTexts>.Current.LinkNextPageNotFound, Module1.SERT("璱璖璞璗", 1582134520), true);
                        }
                    }
                    else
                    {
                        // This is a pre-increment: a ScrollKe of 4 becomes 5, and scroll gets 5
                        // too.
                        scroll = ++Session.ScrollKe;
                    }
                }
                else
                {
                    // An empty list ends the run; IsStopScroll is set first, so the closing
                    // self-call is skipped.
                    Session.IsStopScroll = true;
                    AddLog(BaseConfig<ButtonTexts>.Current.NoResultStop, Module1.SERT("膩膎膆膏", 748388832), true);
                    StopScrape();
                }

                // The self-call is not awaited, so the next pass runs on its own and begins with
                // its own random wait.
                step = 25;

                // call_back_scroll
                if (!Session.IsStopScroll) ScrollAndNextPage();
            }
            catch (Exception ex)
            {
                // The log line pairs the step number with the exception message, and any failure
                // ends the run.
                AddLog(string.Format(Module1.SERT("", 489803704), step, ex.Message), Module1.SERT("빝빪빪빷빪", 1753660952), true);
                StopScrape();
            }
        }
    }
}
