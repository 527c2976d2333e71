/*
 * Holds people as model objects and as JSON records, with a message.
 */
using System.Collections.Generic;
using Social.Models.JSON;

namespace Social.Models
{
    public class PersonData
    {

        public List<Person> listPerson { get; set; }

        public List<PersonJSON> listPersonJSON { get; set; }

        public string message { get; set; }


    }
}
