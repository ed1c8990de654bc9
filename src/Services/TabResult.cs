/*
 * The results grid's column widths, which GetList sets.
 */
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
}
