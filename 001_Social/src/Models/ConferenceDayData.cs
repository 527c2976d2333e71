/*
 * Holds conference days both as model objects and as JSON records, together with a message string.
 */
using System.Collections.Generic;
using Social.Models.JSON;

namespace Social.Models
{
    public class ConferenceDayData
    {
       
        public List<ConferenceDay> listConferenceDay { get; set; }

        public List<ConferenceDayJSON> listConferenceDayJSON { get; set; }

        public string message { get; set; }


    }
}
