using SQLite;

namespace Social.Models
{
    /// <summary>
    /// The signed-in user; MainPage.saveuserinfo keeps one row.
    /// </summary>
    [Table("userinfo")]
    public class UserInfo
    {
        public string family_name { get; set; }
        public string given_name { get; set; }
        public string displayed_id { get; set; }
        public string email { get; set; }
        public string accesstoken { get; set; }
        public int provider { get; set; }
    }
}
