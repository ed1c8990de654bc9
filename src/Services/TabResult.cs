/*
 * Helpers of GetList: the results grid's column widths, and the filter that tells whether a target
 * is already in the session.
 */
using System.Linq;
using System.Windows.Forms;

namespace Obsalin.Services
{
    /// <summary>
    /// Widths of the results grid's columns, in pixels.
    /// </summary>
    public class TabResult
    {
        public int Name { get; set; }

        public int Phone { get; set; }

        public int City { get; set; }

        public int Search { get; set; }

        public int Address { get; set; }
    }

    public class TabResultUpdater
    {
        public Form Owner { get; set; }

        public TabResult tabRes { get; set; }

        /// <summary>
        /// Sets tabRes' widths on the results grid of Owner; runs on the UI thread.
        /// </summary>
        public void ApplyTabResult()
        {
            foreach (var grid in Owner.Controls.Find(nameof(AxScrape), true).OfType<AxScrape>())
                grid.SetColumnWidths(tabRes);
        }
    }

    public class ExtIdFilter
    {
        public string ExtId { get; set; }

        public bool MatchesExtId(LeadTarget target) => target.ExtId == ExtId;
    }
}
