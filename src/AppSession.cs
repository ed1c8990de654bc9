/*
 * Holds the mutable state of one session. The constructor gives every member a starting value, so
 * none of the lists start out null. SetData later swaps in new result and log lists and records
 * when that happened.
 */
using System;
using System.Collections.Generic;

namespace Obsalin
{
    public class AppSession
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string LastProcess { get; set; }

        /// <summary>
        ///     KeyWord
        /// </summary>
        public string SearchKeyword { get; set; }

        public string Category { get; set; }

        public int TargetLimit { get; set; }

        public bool IsDebug { get; set; }

        public bool IsLoadImage { get; set; }

        /// <summary>
        ///     CurrentPage
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        ///     PageScrollFor
        /// </summary>
        public int ScrollKe { get; set; }

        public bool IsProcessing { get; set; }

        public bool IsStopScroll { get; set; }

        /// <summary>
        ///     The saved run was still in progress
        /// </summary>
        public bool IsLastSessionNotCompleted { get; set; }

        public bool IsContinue { get; set; }

        public AppSettings Cfg { get; set; }

        public List<LeadTarget> Targets { get; set; }

        public List<Lead> Results { get; set; }

        public List<Log> Logs { get; set; }

        public List<string> ListIds { get; set; }

        public List<string> ListIdsStr { get; set; }

        public int JmlInsert { get; set; }

        public int JmlUpdate { get; set; }

        public int JmlIgnored { get; set; }

        /// <summary>
        ///     LastUpdateStatus
        /// </summary>
        public DateTime LastUpdate { get; set; }

        /// <summary>
        /// Page and ScrollKe start at 1 and TargetLimit at 10, while strings start empty and
        /// counters at zero. cfg is stored as given, so a null cfg leaves Cfg null.
        /// </summary>
        public AppSession(string code, string name, AppSettings cfg)
        {
            Code = code;
            Name = name;
            LastProcess = "";
            SearchKeyword = "";
            Category = "";
            TargetLimit = 10;
            IsDebug = false;
            IsLoadImage = false;
            Page = 1;
            ScrollKe = 1;
            IsProcessing = false;
            IsStopScroll = false;
            Cfg = cfg;
            Targets = new List<LeadTarget>();
            Results = new List<Lead>();
            Logs = new List<Log>();
            ListIds = new List<string>();
            ListIdsStr = new List<string>();
            JmlInsert = 0;
            JmlUpdate = 0;
            JmlIgnored = 0;
            // The time is taken in UTC, so comparing it with local times needs a conversion first.
            LastUpdate = DateTime.UtcNow;
        }

        /// <summary>
        /// Stores the caller's list references rather than copying their items, so later changes to
        /// those lists show through the session. Passing null leaves Results or Logs null.
        /// </summary>
        public void SetData(List<Lead> results, List<Log> logs)
        {
            Results = results;
            Logs = logs;
            // The timestamp is refreshed on every call, even when the lists passed in are the same
            // ones.
            LastUpdate = DateTime.UtcNow;
        }
    }
}
