using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    /// <summary>
    /// A report template in the template tree; ParentId is OBJECT_ID_EMPTY at the top.
    /// </summary>
    public class Template : MongoObject
    {
        public string Code { get; set; }
        public string TemplateName { get; set; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string ParentId { get; set; }
        public string MicrobodyDescribe { get; set; }
        public string Recommendation { get; set; }
        public string Consultation { get; set; }
        public string Diagnose { get; set; }
        public string Discuss { get; set; }
    }
}
