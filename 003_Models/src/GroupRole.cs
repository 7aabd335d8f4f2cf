/*
 * Links a group to a role and keeps a copy of the role's name and code.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    public class GroupRole : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string GroupId { get; set; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string RoleId { get; set; }
        public string RoleName { get; set; }
        public int RoleCode { get; set; }
        public GroupRole()
        {

        }
        /// <summary>
        /// Sets only the two ids; Id stays as the base type leaves it.
        /// </summary>
        public GroupRole(string GID, string RID)
        {
            GroupId = GID;
            RoleId = RID;
        }
        /// <summary>
        /// Also creates a new ObjectId string for Id and fills in name and code, so the record is
        /// ready to insert as is.
        /// </summary>
        public GroupRole(string GID, string RID, string name, int code)
        {
            Id = MongoDB.Bson.ObjectId.GenerateNewId().ToString();
            GroupId = GID;
            RoleId = RID;
            RoleName = name;
            RoleCode = code;
        }
    }
}
