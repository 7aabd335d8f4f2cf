/*
 * Stored catalogue entry with a name, code and description, plus a flag that marks it disabled.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    public class Biomarker : MongoObject
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public bool IsDisabled { get; set; }
        public string Describe { get; set; }
    }
}
