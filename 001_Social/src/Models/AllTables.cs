/*
 * Plain row classes for a local cache of event data: sqlite-net maps each public property to a
 * column and, with no Table attribute, names each table after its class. Every class except
 * AllTopic carries a conference_id column, and AllTopic carries conference_day_id instead. Nothing
 * here declares a primary key, index or foreign key, so the classes themselves enforce no link
 * between tables and no uniqueness of ids.
 */
namespace Social.Models
{
    /// <summary>
    /// Local cache tables that MainPage fills and ConferenceMenu reads.
    /// </summary>
    public class AllConference
    {
        /// <summary>
        /// With no PrimaryKey attribute, inserting a row whose conference_id already exists adds a
        /// second row rather than replacing the first.
        /// </summary>
        public int conference_id { get; set; }
        public int sorttype { get; set; }
        public string orgstructure_title { get; set; }
        public string title { get; set; }
        public string code { get; set; }
        public string logo_url { get; set; }
        public string image_url { get; set; }
        public string survey_url { get; set; }
        public string person_qty { get; set; }
        /// <summary>
        /// Dates and times here are text columns, so ordering by them compares characters: "9:00"
        /// sorts after "10:00".
        /// </summary>
        public string date_beg { get; set; }
        public string time_beg { get; set; }
        public string date_end { get; set; }
        public string adress { get; set; }
        /// <summary>
        /// Coordinates are kept as text here but as double in AllLocation, so these must be parsed
        /// before they can be compared with or used as numbers.
        /// </summary>
        public string lat { get; set; }
        public string lon { get; set; }
        public string overview { get; set; }
        public string pass { get; set; }
        public int pass_required { get; set; }
    }

    public class AllConferenceDay
    {
        public int conference_day_id { get; set; }
        public int conference_id { get; set; }
        public string day_date { get; set; }
        public string description { get; set; }
        public string location_name { get; set; }
        /// <summary>
        /// An integer column, so ordering by it sorts numerically, unlike the text date and time
        /// columns.
        /// </summary>
        public int order_num { get; set; }
        public int ref_location_id { get; set; }
    }

    public class AllLocation
    {
        public int conference_location_id { get; set; }
        public int conference_id { get; set; }
        public int ref_location_id { get; set; }
        public int ref_loc_ref_loc_id { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string address { get; set; }
        public string zipcode { get; set; }
    }

    public class AllPersons
    {
        public int conference_id { get; set; }
        public int topic_id { get; set; }
        public string employee_id { get; set; }
        public string organization_sourse_id { get; set; }
        public string org_name { get; set; }
        public string fio { get; set; }
        /// <summary>
        /// The full name in fio and its three parts are stored separately; nothing here keeps them
        /// in agreement.
        /// </summary>
        public string surname { get; set; }
        public string name { get; set; }
        public string patronymic { get; set; }
        public string post { get; set; }
        public string photo_url { get; set; }
        public string about { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string role_code { get; set; }
        public string fio_manag { get; set; }
        public string org_name_manag { get; set; }
    }

    public class AllQuestions
    {
        public int conference_id { get; set; }
        public string author { get; set; }
        /// <summary>
        /// Both timestamps are text, so sorting by either compares characters rather than times.
        /// </summary>
        public string datetime { get; set; }
        public string rawdatetime { get; set; }
        public string question { get; set; }
        public string speaker { get; set; }
        public string rating { get; set; }
        public string guid { get; set; }
    }

    public class AllResources
    {
        public int resources_id { get; set; }
        public int conference_id { get; set; }
        public int ref_type_resource_id { get; set; }
        public string ref_type_resource_name { get; set; }
        public string info_level1 { get; set; }
        public string info_level2 { get; set; }
        public string info_level3 { get; set; }
        /// <summary>
        /// An integer column, so resources sort numerically by it.
        /// </summary>
        public int order_num { get; set; }
        public string image_url { get; set; }
    }

    public class AllTopic
    {
        public int topic_id { get; set; }
        public int conference_day_id { get; set; }
        public string time_beg { get; set; }
        public string time_end { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string place { get; set; }
    }
}
