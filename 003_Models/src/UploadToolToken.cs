using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    /// <summary>
    /// A connection of the upload tool for one user; IsValid is cleared when it ends.
    /// </summary>
    public class UploadToolToken : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string UserId { get; set; }
        public string ConnectionId { get; set; }
        public bool IsValid { get; set; }
    }
}
