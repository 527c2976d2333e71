/*
 * Carries resources both as model objects and as JSON records, plus a message string.
 */
using System.Collections.Generic;
using Social.Models.JSON;

namespace Social.Models
{
    public class ResourcesData
    {

        public List<Resources> listResources { get; set; }

        public List<ResourcesJSON> listResourcesJSON { get; set; }

        public string message { get; set; }


    }
}
