/*
 * Holds topics as model objects and as JSON records, with a message string.
 */
using System.Collections.Generic;
using Social.Models.JSON;

namespace Social.Models
{
    public class TopicData
    {

        public List<Topic> listTopic { get; set; }

        public List<TopicJSON> listTopicJSON { get; set; }

        public string message { get; set; }


    }
}
