/*
 * Lists the role ids one user holds, along with the user's full name and code.
 */
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    public class UserRoleMappingItem
    {
        public UserRoleMappingItem()
        {
            // Starts with an empty set so roles can be added at once; adding a role id twice keeps
            // one copy.
            ListRole = new HashSet<string>();
        }

        public string UserId { get; set; }
        public string FullName { get; set; }
        public string HisCode { get; set; }
        /// <summary>
        /// Each role id in the set is stored as an ObjectId.
        /// </summary>
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public HashSet<string> ListRole { get; set; }
    }
}
