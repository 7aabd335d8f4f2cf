/*
 * Stored external system entry with a name, key and URL.
 */
using MongoDB.Bson.Serialization.Attributes;
using static Utilities.Constants;

namespace Models
{
    public class OtherSystem : MongoObject
    {
        public string Name { get; set; }
        public string Key { get; set; }
        public string Url { get; set; }
    }
}
