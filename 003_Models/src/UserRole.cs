using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    /// <summary>
    /// Links one user to one role.
    /// </summary>
    public class UserRole : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string UserId { get; set; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string RoleId { get; set; }
    }
}
