/*
 * Records an uploaded file: its stored and original names, timestamp, user, a counter and an
 * integer status.
 */
namespace Models
{
    public class FileAUItem : MongoObject
    {
        public string FileName { get; set; }
        public string OriginFileName { get; set; }
        public long TimeStamp { get; set; }
        public string UserId { get; set; }
        public int Times { get; set; }
        public int Status { get; set;}
    }
}
