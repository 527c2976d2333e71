/*
 * Holds questions both as model objects and as JSON records, plus a message string.
 */
using System.Collections.Generic;
using Social.Models.JSON;

namespace Social.Models
{
    public class QuestionsData
    {

        public List<Questions> listQuestions { get; set; }

        public List<QuestionsJSON> listQuestionsJSON { get; set; }

        public string message { get; set; }


    }
}
