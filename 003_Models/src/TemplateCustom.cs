/*
 * Stores a report template owned by a single user. It has the same text sections as Template but
 * no ParentId.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    /// <summary>
    /// A report template of one user's own.
    /// </summary>
    public class TemplateCustom : MongoObject
    {
        /// <summary>
        /// Stored as an ObjectId, so a value that is set must parse as one or serialization fails.
        /// </summary>
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string UserId { get; set; }
        public string Code { get; set; }
        public string TemplateName { get; set; }
        public string MicrobodyDescribe { get; set; }
        public string Recommendation { get; set; }
        public string Consultation { get; set; }
        public string Diagnose { get; set; }
        public string Discuss { get; set; }
    }
}
