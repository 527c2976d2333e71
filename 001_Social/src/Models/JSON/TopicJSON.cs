/*
 * Maps topic records, each tied to a conference_day_id, from the "Everything" list of a JSON
 * reply.
 */
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;

using Xamarin.Auth;

namespace Social.Models.JSON
{
    public class TopicJSON
    {
        [JsonProperty("topic_id")]
        public int topic_id { get; set; }

        [JsonProperty("conference_day_id")]
        public int conference_day_id { get; set; }

        /// <summary>
        /// Start and end times stay as the reply's strings, so comparing or sorting them needs
        /// parsing after reading.
        /// </summary>
        [JsonProperty("time_beg")]
        public string time_beg { get; set; }

        [JsonProperty("time_end")]
        public string time_end { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }

        [JsonProperty("description")]
        public string description { get; set; }

        [JsonProperty("place")]
        public string place { get; set; }
    }

    public class TopicRootObject
    {
        /// <summary>
        /// A reply without the "Everything" key leaves TopicJSONs null rather than empty.
        /// </summary>
        [JsonProperty("Everything")]
        public List<TopicJSON> TopicJSONs { get; set; }
    }
}
