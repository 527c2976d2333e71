/*
 * Simple reference entry pairing a numeric id and a string id with a name.
 */
namespace Social.Models
{
    public class RefResponseParam
    {
        public int      id      { get; set; }
        public string   id_str  { get; set; }
        public string   name    { get; set; }
    }
}
