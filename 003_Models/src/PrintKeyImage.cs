/*
 * Links a case study to one key image for printing; both ids are stored as ObjectId.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;

namespace Models
{
    public class PrintKeyImage : MongoObject
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string CaseStudyId { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string KeyImageId { get; set; }
    }
}
