/*
 * Keeps each account's session, with its settings, targets, results and logs, in a JSON file under
 * App.PathSessions.
 */
using Newtonsoft.Json;
using System.IO;

namespace Obsalin
{
    public static class DashboardConfig
    {
        static string SessionFile(string accountId) => Path.Combine(App.PathSessions, accountId + ".json");

        /// <summary>
        /// The saved session, or a new one with new settings when the account has none.
        /// </summary>
        public static AppSession LoadSettingByAccount(string accountId)
        {
            var file = SessionFile(accountId);
            if (!File.Exists(file)) return new AppSession(accountId, "", new AppSettings());
            return JsonConvert.DeserializeObject<AppSession>(File.ReadAllText(file));
        }

        public static void SaveSettingByAccount(AppSession session, string accountId)
        {
            File.WriteAllText(SessionFile(accountId), JsonConvert.SerializeObject(session, Formatting.Indented));
        }
    }
}
