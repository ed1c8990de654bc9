/*
 * Holds two mutable records, an image entry and a showroom address; neither validates or converts
 * anything, so unset properties stay null or zero.
 */
namespace Obsalin
{
    public class MelroViaUserImages
    {
        public string external_id { get; set; }

        public int height { get; set; }

        /// <summary>
        /// id is a long while height is an int, so ids above Int32.MaxValue still fit here.
        /// </summary>
        public long id { get; set; }

        public string url { get; set; }
    }

    public class MelroViaShowroomAddress
    {
        /// <summary>
        /// Held as text, so a pincode with leading zeros keeps them.
        /// </summary>
        public string Pincode { get; set; }

        public string addressLine1 { get; set; }

        public string addressLine2 { get; set; }

        public string locality { get; set; }

        public string city { get; set; }

        public string state { get; set; }

        /// <summary>
        /// Coordinates are strings, not numbers; callers must parse them, and a missing value stays
        /// null.
        /// </summary>
        public string latitude { get; set; }

        public string longitude { get; set; }
    }
}
