/*
 * Describes one conference as read from JSON, plus a wrapper for the response that holds them;
 * Json.NET fills each property from the key given in its attribute.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Social.Models.JSON
{
    public class ConferenceJSON
    {
        [JsonProperty("conference_id")]
        public int conference_id { get; set; }
        [JsonProperty("sorttype")]
        public int sorttype { get; set; }
        [JsonProperty("pass")]
        public string pass { get; set; }
        [JsonProperty("pass_required")]
        public int pass_required { get; set; }
        [JsonProperty("orgstructure_title")]
        public string orgstructure_title { get; set; }
        [JsonProperty("title")]
        public string title { get; set; }
        [JsonProperty("code")]
        public string code { get; set; }
        [JsonProperty("logo_url")]
        public string logo_url { get; set; }
        [JsonProperty("image_url")]
        public string image_url { get; set; }
        [JsonProperty("survey_url")]
        public string survey_url { get; set; }
        /// <summary>
        /// This count and the two dates below arrive as strings and are kept as strings; this class
        /// does no parsing or format check on them.
        /// </summary>
        [JsonProperty("person_qty")]
        public string person_qty { get; set; }
        [JsonProperty("date_beg")]
        public string date_beg { get; set; }
        [JsonProperty("date_end")]
        public string date_end { get; set; }
    }

    public class ConferenceRootObject
    {
        /// <summary>
        /// Records arrive as an array under the key "Everything", the same wrapper shape used for
        /// conference days.
        /// </summary>
        [JsonProperty("Everything")]
        public List<ConferenceJSON> ConferenceJSONs { get; set; }
    }
}
