using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    /// <summary>
    /// Personal settings of one user: layout, theme, branch, key image size and the grid filter
    /// and sort used when UseCustomConfig is set.
    /// </summary>
    public class UserSettings : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string UserId { get; set; }
        public int Layout { get; set; }
        public int ThemeType { get; set; }
        public string BranchId { get; set; }
        public bool UseKeyImageConstraint { get; set; }
        public int KeyImageConstraintWidth { get; set; }
        public int KeyImageConstraintHeight { get; set; }
        public int KeyImagePixelWidth { get; set; }
        public bool UseCustomConfig { get; set; }
        public RoleFilter RoleFilter1 { get; set; }
        public RoleFilter RoleFilter2 { get; set; }
        public RoleSort RoleSort1 { get; set; }
        public RoleSort RoleSort2 { get; set; }

        public UserSettings()
        {
        }

        public UserSettings(string userId)
        {
            UserId = userId;
        }
    }
}
