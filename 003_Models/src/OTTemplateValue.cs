/*
 * Pairs an OT id, stored as ObjectId, with a nullable boolean value.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;

namespace Models
{
    public class OTTemplateValue
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string OTId { get; set; }

        public bool? ValueBoolean { get; set; }
    }
}
