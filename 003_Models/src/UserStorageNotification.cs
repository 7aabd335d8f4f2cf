using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    /// <summary>
    /// One storage notification as delivered to one user, with its read flag.
    /// </summary>
    public class UserStorageNotification : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string UserId { get; set; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string NotificationId { get; set; }
        public bool IsReaded { get; set; }
    }
}
