/*
 * Describes one conference day as read from JSON, where Json.NET fills each property from the key
 * named in its attribute, plus a wrapper for the whole response.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Social.Models.JSON
{
   public class ConferenceDayJSON
    {
        [JsonProperty("conference_day_id")]
        public int conference_day_id { get; set; }
        [JsonProperty("conference_id")]
        public int conference_id { get; set; }
        [JsonProperty("day_date")]
        public string day_date { get; set; }
        [JsonProperty("order_num")]
        public int order_num { get; set; }
        [JsonProperty("description")]
        public string description { get; set; }
        [JsonProperty("ref_location_id")]
        public int ref_location_id { get; set; }
        [JsonProperty("location_name")]
        public string location_name { get; set; }
        [JsonProperty("is_today")]
        public int is_today { get; set; }

    }

    public class ConferenceDayRootObject
    {
        /// <summary>
        /// The response carries the day records as an array under the key "Everything"; if that key
        /// is absent, the list stays null.
        /// </summary>
        [JsonProperty("Everything")]
        public List<ConferenceDayJSON> ConferenceDayJSONs { get; set; }
    }

}
