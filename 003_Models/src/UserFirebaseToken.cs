using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    /// <summary>
    /// A push notification token registered by one user.
    /// </summary>
    public class UserFirebaseToken : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string UserId { get; set; }
        public string Token { get; set; }
    }
}
