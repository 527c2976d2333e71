/*
 * Describes a person record as the JSON reply lists it, with every field kept as a string, and a
 * wrapper whose list is filled from the reply's "Everything" key.
 */
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;

using Xamarin.Auth;

namespace Social.Models.JSON
{
    public class PersonJSON
    {
        /// <summary>
        /// employee_id is a string here, unlike the integer ids of the other record types, so its
        /// value is not checked as a number during reading.
        /// </summary>
        [JsonProperty("employee_id")]
        public string employee_id { get; set; }

        /// <summary>
        /// The JSON key is spelled exactly as the property is; changing the key string alone stops
        /// this field from being read.
        /// </summary>
        [JsonProperty("organization_sourse_id")]
        public string organization_sourse_id { get; set; }

        [JsonProperty("org_name")]
        public string org_name { get; set; }

        [JsonProperty("fio")]
        public string fio { get; set; }

        [JsonProperty("surname")]
        public string surname { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("patronymic")]
        public string patronymic { get; set; }

        [JsonProperty("post")]
        public string post { get; set; }

        [JsonProperty("photo_url")]
        public string photo_url { get; set; }

        [JsonProperty("about")]
        public string about { get; set; }

        [JsonProperty("phone")]
        public string phone { get; set; }

        [JsonProperty("email")]
        public string email { get; set; }

        [JsonProperty("role_code")]
        public string role_code { get; set; }

        [JsonProperty("fio_manag")]
        public string fio_manag { get; set; }

        [JsonProperty("org_name_manag")]
        public string org_name_manag { get; set; }
    }

    public class PersonRootObject
    {
        [JsonProperty("Everything")]
        public List<PersonJSON> PersonJSONs { get; set; }
    }
}
