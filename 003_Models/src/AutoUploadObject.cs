/*
 * Stored record linking a user and a connection id with a validity flag.
 */
namespace Models
{
    public class AutoUploadObject : MongoObject
    {
        public string Username { get; set; }
        public string UserId { get; set; }
        public string ConnectionId { get; set; }
        public bool IsValid { get; set; }
    }
}
