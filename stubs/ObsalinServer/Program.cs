/*
 * Stand-in for the lists server, which can't be had here: an HTTP server on 127.0.0.1 keeping the
 * user's lists and leads in a JSON data file, read on every request and written on every save.
 * Usage: ObsalinServer PORT DATAFILE. The data file holds
 *   {"Groups": [{"Groupname": "...", "EntityData": [{"Name": "...", "StockCode": "..."}]}],
 *    "Extractors": [{"Extractorname": "..."}], "Leads": {"<StockCode>": [lead, ...]}}
 * and each answer is {Success, Data}: GET /lists (the groups), GET /mylists (the lists holding
 * leads), GET /extractors, and POST /lists/<StockCode>/leads with a lead, which is inserted, or
 * updated when the list holds its ExtId already ("insert" or "update").
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace ObsalinServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1]);
            Console.WriteLine($"Lists server on 127.0.0.1:{args[0]} with {args[1]}");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Answers on a background thread, one request at a time, until the listener is stopped.
        /// </summary>
        public static HttpListener Start(int port, string dataFile)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Answer(listener.GetContext(), dataFile);
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine(ex.Message);
                    }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Answer(HttpListenerContext context, string dataFile)
        {
            var data = JObject.Parse(File.ReadAllText(dataFile));
            var lists = (data["Groups"] ?? new JArray()).SelectMany(g => g["EntityData"] ?? new JArray()).ToList();
            var leads = data["Leads"] as JObject ?? (JObject)(data["Leads"] = new JObject());
            var path = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            JToken answer = null;
            if (path[0] == "lists" && path.Length == 1)
                answer = data["Groups"];
            else if (path[0] == "mylists")
                answer = new JArray(lists.Where(l => leads[(string)l["StockCode"]]?.HasValues == true));
            else if (path[0] == "extractors")
                answer = data["Extractors"];
            else if (path[0] == "lists" && path.Length == 3 && path[2] == "leads" && context.Request.HttpMethod == "POST"
                     && lists.Any(l => (string)l["StockCode"] == path[1]))
            {
                var lead = JObject.Parse(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd());
                var saved = leads[path[1]] as JArray ?? (JArray)(leads[path[1]] = new JArray());
                var old = saved.FirstOrDefault(l => (string)l["ExtId"] == (string)lead["ExtId"]);
                if (old == null) saved.Add(lead);
                else old.Replace(lead);
                File.WriteAllText(dataFile, data.ToString());
                answer = old == null ? "insert" : "update";
            }

            var body = Encoding.UTF8.GetBytes(new JObject { ["Success"] = answer != null, ["Data"] = answer }.ToString());
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
