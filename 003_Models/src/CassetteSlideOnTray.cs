/*
 * Holds a cassette's order on a tray and links the record to its cassette and study.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    public class CassetteSlideOnTray
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string Id { set; get; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string CassetteId { set; get; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string StudyId { set; get; }
        /// <summary>
        /// NumOrder starts at -1 until a real position is set.
        /// </summary>
        public int NumOrder { set; get; } = -1;
    }
}
