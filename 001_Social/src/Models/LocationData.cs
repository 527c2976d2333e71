/*
 * Carries locations both as model objects and as JSON records, plus a message string.
 */
using System.Collections.Generic;
using Social.Models.JSON;

namespace Social.Models
{
    public class LocationData
    {
      

        public List<Location> listLocation { get; set; }

        public List<LocationJSON> listLocationJSON { get; set; }

        public string message { get; set; }


    }
}
