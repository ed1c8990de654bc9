/*
 * The records the plug-in passes around: the account the host gives it, a target found on the list
 * page, the lead read from its detail page, and one line of the log.
 */
using System;

namespace Obsalin
{
    public class Account
    {
        public string Id { get; set; }

        public string Code { get; set; }
    }

    /// <summary>
    /// A detail page to visit; Adapt&lt;Lead&gt; carries the same names over to the lead.
    /// </summary>
    public class LeadTarget
    {
        public string ExtId { get; set; }

        public string Name { get; set; }

        public string Url { get; set; }

        public string Tool { get; set; }

        public string Search { get; set; }

        public LeadTarget(string extId, string name, string url, string tool, string search)
        {
            ExtId = extId;
            Name = name;
            Url = url;
            Tool = tool;
            Search = search;
        }
    }

    public class Lead
    {
        public string Name { get; set; }

        public string Phone { get; set; }

        public string Phone2 { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string Category { get; set; }

        public string Search { get; set; }

        public string Photo { get; set; }

        public string Url { get; set; }

        public string ExtId { get; set; }

        public string Tool { get; set; }

        /// <summary>
        ///     Below 2: not yet sent to the lists
        /// </summary>
        public int Progres { get; set; }
    }

    public class Log
    {
        public DateTime Time { get; set; }

        public string Tool { get; set; }

        public string Message { get; set; }

        public string Category { get; set; }
    }
}
