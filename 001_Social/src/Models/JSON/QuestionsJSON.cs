/*
 * Holds questions read from a JSON reply whose keys are upper-case, mapped onto lower-case
 * properties, with the list taken from the "Everything" key.
 */
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;

using Xamarin.Auth;

namespace Social.Models.JSON
{
    public class QuestionsJSON
    {
        [JsonProperty("AUTHOR")]
        public string author { get; set; }

        /// <summary>
        /// DATETIME and RATING are kept as raw text, so any parsing or ordering by them has to
        /// happen after reading.
        /// </summary>
        [JsonProperty("DATETIME")]
        public string datetime { get; set; }

        [JsonProperty("QUESTION")]
        public string question { get; set; }

        [JsonProperty("SPEAKER")]
        public string speaker { get; set; }

        [JsonProperty("RATING")]
        public string rating { get; set; }

        [JsonProperty("GUID")]
        public string guid { get; set; }
    }

    public class QuestionsRootObject
    {
        [JsonProperty("Everything")]
        public List<QuestionsJSON> QuestionsJSONs { get; set; }
    }

}
