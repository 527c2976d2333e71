/*
 * Reads a list of records holding only a url string from the "Everything" key of a JSON reply.
 */
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;

using Xamarin.Auth;

namespace Social.Models.JSON
{
    public class SurvayJSON
    {
        [JsonProperty("url")]
        public string url { get; set; }
    }

    public class SurvayRootObject
    {
        [JsonProperty("Everything")]
        public List<SurvayJSON> SurvayJSONs { get; set; }
    }

}
