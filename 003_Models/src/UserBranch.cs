using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    /// <summary>
    /// Links one user to one branch.
    /// </summary>
    public class UserBranch : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string UserId { get; set; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string BranchId { get; set; }
    }
}
