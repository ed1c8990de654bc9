/*
 * Turns visible result elements on the page into unique lead targets stored in the session. Two
 * element sets are awaited in turn, and the first one that is non-empty is used. Each element's
 * outer HTML is saved in OuterHtmls at the same index as the element in the result list. The
 * second loop parses each saved string with AngleSharp and reads two attributes from the first
 * element of one tag. It adds a target when both attributes are present and its id is new.
 * Failures are logged with the step reached, and column widths are set after the try block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AngleSharp;
using Obsalin.Services;
using Sunny.UI;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public partial class BrowserHostForm : FrmWithCallBack
    {
        public async Task<List<HtmlElement>> GetList()
        {
            // The catch logs this as "step::message", so a failure while parsing reads like
            // "6::..." and shows how far the loop got.
            int step = 0;
            var Results = new List<HtmlElement>();
            try
            {
                step = 1;
                Session.LastProcess = Module1.SERT("⾡⾃⾒⾪⾏⾕⾒", 2131439590);
                // OuterHtmls must be emptied here so that OuterHtmls[i] belongs to Results[i] in
                // the second loop.
                OuterHtmls.Clear();
                if (IsDevelopment) App.IsiListKode(ToolId, 301, S.E("66#7"), S.E("66餥364釪#664釬585"));
                string selItems = App.ProsesCode(ToolId, S.E("64釩73033"));
                step = 2;
                // Both waits run one after the other, even when the first already finds elements,
                // and each requires visible elements within the default timeout.
                HtmlElement[] FirstElements = await WebView2Helper.WaitElementsSafe(Driver, selDataList, requireVisible: true, Browser.Cfg.DefaultTimeout);
                HtmlElement[] SecondElements = await WebView2Helper.WaitElementsSafe(Driver, selItems, requireVisible: true, Browser.Cfg.DefaultTimeout);
                // The first set wins when it has any element. If both are empty, Elements is null,
                // the loop is skipped and Results stays empty.
                HtmlElement[] Elements = (FirstElements.Length != 0) ? FirstElements : ((SecondElements.Length != 0) ? SecondElements : null);
                if (Elements != null)
                {
                    foreach (var CurrentElement in Elements)
                    {
                        string OuterHtml = await CurrentElement.GetOuterHtmlAsync();
                        // An element with empty outer HTML is left out of both lists together,
                        // which keeps their indices matched.
                        if (!string.IsNullOrEmpty(OuterHtml))
                        {
                            OuterHtmls.Add(OuterHtml);
                            Results.Add(CurrentElement);
                        }
                    }
                }
                step = 3;
                // With nothing found, the stop message is logged and the empty list is returned
                // before the column widths are set.
                if (Results.Count == 0)
                {
                    AddLog(BaseConfig<ButtonTexts>.Current.NoResultStop, Module1.SERT("徧徐徐徍徐", 41967586), true);
                    return Results;
                }
                step = 4;
                for (int Index = 0; Index < Results.Count; Index++)
                {
                    step = 5;
                    // The limit is checked before every element, so with a limit of 50 and 48
                    // targets, new targets are added only until the count reaches 50.
                    if (Session.Targets.Count >= Session.TargetLimit) break;
                    step = 6;
                    string Contact = ""; var RawHtml = OuterHtmls[Index];
                    // Parsing the saved string instead of the live element means page changes
                    // after the capture do not affect what is read.
                    var Document = Parser.ParseDocument(RawHtml);
                    step = 7;
                    var TagElements = Document.GetElementsByTagName(Module1.SERT("놺", 436384219));
                    // Both attributes come from the same first element, because TagElements[0] and
                    // First() are the same item.
                    if (TagElements.Length > 0)
                    {
                        step = 8;
                        var RawLink = TagElements[0].GetAttribute(Module1.SERT("ȥȿȨȫ", 1532887629));
                        step = 9;
                        Contact = TagElements.First().GetAttribute(Module1.SERT("⒣Ⓘ⒣Ⓕ⒲", 1886528727));
                        step = 10;
                        if (!string.IsNullOrEmpty(Contact) && !string.IsNullOrEmpty(RawLink))
                        {
                            // The id is the last piece of the link after splitting.
                            // StringSplitOptions.None keeps empty pieces, so that last piece is
                            // taken as is.
                            var extId = RawLink.Split(Module1.SERT("ా", 1276251155), StringSplitOptions.None).Last();
                            // A target whose ExtId is already in the session is skipped, so
                            // repeated pages add no duplicates.
                            if (Session.Targets.Where(t => t.ExtId == extId).Count() == 0) Session.Targets.Add(new LeadTarget(extId, Contact, RawLink, this.ToolCode, Session.SearchKeyword));
                        }
                    }
                }
                // LastUpdate changes only when the whole try block finishes without throwing and
                // without the early return.
                Session.LastUpdate = DateTime.UtcNow;
            }
            catch (Exception Error) { AddLog($"{step}::{Error.Message}", Module1.SERT("냣냔냔냉냔", 991604902), true); }
            var tabRes = new TabResult();
            tabRes.Name = 250;
            tabRes.Phone = 150;
            tabRes.City = 170;
            tabRes.Search = 130;
            tabRes.Address = 100;
            // Invoke runs the grid change on the UI thread, which matters because this async
            // method may resume on another thread.
            Invoke(new Action(() => Result.SetColumnWidths(tabRes)));
            return Results;
        }
    }
}
