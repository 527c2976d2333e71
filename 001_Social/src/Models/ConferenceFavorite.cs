/*
 * Maps a favorite to the SQLite table "conference", keyed by an auto-incremented id and pointing
 * at one conference id.
 */
using Newtonsoft.Json;
using SQLite;

namespace Social.Models
{
    [Table("conference")]
    public class ConferenceFavorite
    {
        [PrimaryKey, AutoIncrement]
        [Column("conference_favorite_id")]

        public int conference_favorite_id { get; set; }

       public int conference_id { get; set; }
    }
}
