/*
 * Maps one location record of a JSON reply onto typed properties, and provides a wrapper that
 * reads the list of such records from the reply's "Everything" key. Each attribute names the JSON
 * key, so a property's C# name is not what the reader matches on.
 */
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;

using Xamarin.Auth;

namespace Social.Models.JSON
{
    public class LocationJSON
    {
        [JsonProperty("conference_location_id")]
        public int conference_location_id { get; set; }

        [JsonProperty("conference_id")]
        public int conference_id { get; set; }

        [JsonProperty("ref_location_id")]
        public int ref_location_id { get; set; }

        [JsonProperty("ref_loc_ref_loc_id")]
        public int ref_loc_ref_loc_id { get; set; }

        /// <summary>
        /// Coordinates are read as doubles; a record without these keys keeps 0 for each.
        /// </summary>
        [JsonProperty("latitude")]
        public double latitude { get; set; }

        [JsonProperty("longitude")]
        public double longitude { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }

        [JsonProperty("description")]
        public string description { get; set; }

        [JsonProperty("address")]
        public string address { get; set; }

        [JsonProperty("zipcode")]
        public string zipcode { get; set; }
    }

    public class LocationRootObject
    {
        /// <summary>
        /// A reply without the "Everything" key leaves this list null rather than empty.
        /// </summary>
        [JsonProperty("Everything")]
        public List<LocationJSON> LocationJSONs { get; set; }
    }

}
