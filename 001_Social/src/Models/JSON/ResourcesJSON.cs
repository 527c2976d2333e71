/*
 * Maps resource records from a JSON reply, each with integer ids, a type name, three text levels,
 * an order number and an image url, and a wrapper reading their list from the "Everything" key.
 */
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;

using Xamarin.Auth;

namespace Social.Models.JSON
{
    public class ResourcesJSON
    {
        [JsonProperty("resources_id")]
        public int resources_id { get; set; }

        [JsonProperty("conference_id")]
        public int conference_id { get; set; }

        [JsonProperty("ref_type_resource_id")]
        public int ref_type_resource_id { get; set; }

        [JsonProperty("ref_type_resource_name")]
        public string ref_type_resource_name { get; set; }

        [JsonProperty("info_level1")]
        public string info_level1 { get; set; }

        [JsonProperty("info_level2")]
        public string info_level2 { get; set; }

        [JsonProperty("info_level3")]
        public string info_level3 { get; set; }

        /// <summary>
        /// order_num is only stored; nothing here sorts by it, and a record without the key gets 0.
        /// </summary>
        [JsonProperty("order_num")]
        public int order_num { get; set; }

        [JsonProperty("image_url")]
        public string image_url { get; set; }
    }

    public class ResourcesRootObject
    {
        [JsonProperty("Everything")]
        public List<ResourcesJSON> ResourcesJSONs { get; set; }
    }

}
