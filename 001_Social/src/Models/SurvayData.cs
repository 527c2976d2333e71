/*
 * Holds a single Survay object, not a list, in model and JSON form with a message.
 */
using Social.Models.JSON;

namespace Social.Models
{
    public class SurvayData
    {

        


        public Survay eventsurvay { get; set; }

        public SurvayJSON eventsurvayJSON { get; set; }

        public string message { get; set; }


    }
}
