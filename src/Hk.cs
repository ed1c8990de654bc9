/*
 * The user's lists on the lists server (App.ServerUrl): the lists by group, the lists that already
 * hold leads, the extractor names, and the saving of a lead into a list. Each answer is
 * {Success, Data}; Success is false, not a throw, when the server doesn't answer.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Obsalin
{
    public class HkResult<T>
    {
        public bool Success { get; set; }

        public T Data { get; set; }
    }

    public class StockGroup
    {
        public string Groupname { get; set; }

        public List<StockList> EntityData { get; set; }
    }

    /// <summary>
    /// One list; StockCode is its id.
    /// </summary>
    public class StockList
    {
        public string Name { get; set; }

        public string StockCode { get; set; }
    }

    public class Extractor
    {
        public string Extractorname { get; set; }
    }

    public static class Hk
    {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        public static Task<HkResult<List<StockGroup>>> GetSDLists() => Call<List<StockGroup>>("lists");

        public static Task<HkResult<List<StockList>>> GetMyStockLists() => Call<List<StockList>>("mylists");

        public static Task<HkResult<List<Extractor>>> GetExtractorCode() => Call<List<Extractor>>("extractors");

        /// <summary>
        /// Data is "insert", or "update" when the list held the lead's ExtId already.
        /// </summary>
        public static Task<HkResult<string>> SaveLead(string listId, Lead lead) => Call<string>("lists/" + Uri.EscapeDataString(listId) + "/leads", lead);

        static async Task<HkResult<T>> Call<T>(string path, object body = null)
        {
            try
            {
                var url = App.ServerUrl.TrimEnd('/') + "/" + path;
                var response = body == null
                    ? await Client.GetAsync(url).ConfigureAwait(false)
                    : await Client.PostAsync(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).ConfigureAwait(false);
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return JsonConvert.DeserializeObject<HkResult<T>>(json) ?? new HkResult<T>();
            }
            catch (Exception)
            {
                return new HkResult<T>();
            }
        }
    }
}
