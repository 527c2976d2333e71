/*
 * Plain location record for a conference, with coordinates as doubles and address text; it has no
 * JSON or SQLite attributes, so its property names are used as they stand.
 */
namespace Social.Models
{
    public class Location
    {
        public int conference_location_id { get; set; }

        public int conference_id { get; set; }

        public int ref_location_id { get; set; }

        public int ref_loc_ref_loc_id { get; set; }

        public double latitude { get; set; }

        public double longitude { get; set; }

        public string title { get; set; }

        public string description { get; set; }

        public string address { get; set; }

        public string zipcode { get; set; }
    }
}
