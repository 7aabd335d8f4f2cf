/*
 * Stores a print template: its name, its content and an integer Priority value.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using static Utilities.Constants;

namespace Models
{
    public class PrintTemplate : MongoObject
    {
        public string TemplateName { get; set; }
        public string Content { get; set; }
        public int Priority { get; set; } // Độ ưu tiên
    }
}
