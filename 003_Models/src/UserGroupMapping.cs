/*
 * Stores one user-to-group link as its own record, with both ids kept as ObjectIds.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    /// <summary>
    /// Links one user to one group.
    /// </summary>
    public class UserGroupMapping : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string UserId { get; set; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string GroupId { get; set; }

        public UserGroupMapping()
        {
        }

        /// <summary>
        /// Takes the group id first, then the user id; both are strings, so swapped arguments still
        /// compile.
        /// </summary>
        public UserGroupMapping(string groupId, string userId)
        {
            GroupId = groupId;
            UserId = userId;
        }
    }
}
