/*
 * Groups conference records in two shapes, stored model objects and their JSON form, along with a
 * message string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;
using Social.Models.JSON;

namespace Social.Models
{
    public class ConferenceData
    {

        public List<Conference> listConference { get; set; }

        public List<ConferenceJSON> listConferenceJSON { get; set; }

        public string message { get; set; }


    }
}
