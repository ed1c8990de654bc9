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
            var updater = new TabResultUpdater();
            updater.Owner = this;
            int Step4 = 0;
            var Results = new List<HtmlElement>();
            try
            {
                Step4 = 1;
                Session.LastProcess = Module1.SERT("⾡⾃⾒⾪⾏⾕⾒", 2131439590);
                LstStr.Clear();
                if (IsDevelopment) App.IsiListKode(ToolId, 301, S.E("66#7"), S.E("66餥364釪#664釬585"));
                string Html = App.ProsesCode(ToolId, S.E("64釩73033"));
                Step4 = 2;
                HtmlElement[] FirstElements = await WebView2Helper.WaitElementsSafe(Driver, selDataList, requireVisible: true, Browser.Cfg.DefaultTimeout);
                HtmlElement[] SecondElements = await WebView2Helper.WaitElementsSafe(Driver, Html, requireVisible: true, Browser.Cfg.DefaultTimeout);
                HtmlElement[] Elements = (FirstElements.Length != 0) ? FirstElements : ((SecondElements.Length != 0) ? SecondElements : null);
                if (Elements != null)
                {
                    foreach (var CurrentElement in Elements)
                    {
                        string OuterHtml = await CurrentElement.GetOuterHtmlAsync();
                        if (!string.IsNullOrEmpty(OuterHtml))
                        {
                            LstStr.Add(OuterHtml);
                            Results.Add(CurrentElement);
                        }
                    }
                }
                Step4 = 3;
                if (Results.Count == 0)
                {
                    AddLog(BaseConfig<ButtonTexts>.Current.NoResultStop, Module1.SERT("徧徐徐徍徐", 41967586), true);
                    return Results;
                }
                Step4 = 4;
                for (int Index = 0; Index < Results.Count; Index++)
                {
                    Step4 = 5;
                    if (Session.Targets.Count >= Session.TargetLimit) break;
                    Step4 = 6;
                    string Contact = ""; var RawHtml = LstStr[Index];
                    var Document = Parser.ParseDocument(RawHtml);
                    Step4 = 7;
                    var TagElements = Document.GetElementsByTagName(Module1.SERT("놺", 436384219));
                    if (TagElements.Length > 0)
                    {
                        Step4 = 8;
                        var RawLink = TagElements[0].GetAttribute(Module1.SERT("ȥȿȨȫ", 1532887629));
                        Step4 = 9;
                        Contact = TagElements.First().GetAttribute(Module1.SERT("⒣Ⓘ⒣Ⓕ⒲", 1886528727));
                        Step4 = 10;
                        if (!string.IsNullOrEmpty(Contact) && !string.IsNullOrEmpty(RawLink))
                        {
                            var Candidate = new ExtIdFilter(); Candidate.ExtId = RawLink.Split(Module1.SERT("ా", 1276251155), StringSplitOptions.None).Last();
                            if (Session.Targets.Where(Candidate.MatchesExtId).Count() == 0) Session.Targets.Add(new LeadTarget(Candidate.ExtId, Contact, RawLink, this.ToolCode, Session.SearchKeyword));
                        }
                    }
                }
                Session.LastUpdate = DateTime.UtcNow;
            }
            catch (Exception Error) { AddLog($"{Step4}::{Error.Message}", Module1.SERT("냣냔냔냉냔", 991604902), true); }
            updater.tabRes = new TabResult();
            updater.tabRes.Name = 250;
            updater.tabRes.Phone = 150;
            updater.tabRes.City = 170;
            updater.tabRes.Search = 130;
            updater.tabRes.Address = 100;
            Invoke(new Action(updater.ApplyTabResult));
            return Results;
        }
    }
}
