/*
 * Stores a key image cut from a slide, with its file location, note and creator. It keeps two
 * integer rectangles, one in x/y/w/h and one in the Screen-prefixed fields.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    public class KeyImages : MongoObject
    {
        public string Title { get; set; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string SlideId { get; set; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string CasestudyId { get; set; }
        /// <summary>
        /// RealId, SlideId, CasestudyId and CreatorId are stored as ObjectIds; ModifiedFrom is kept
        /// as a plain string.
        /// </summary>
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string RealId { get; set; }
        public string ModifiedFrom { get; set; }
        public string ImagePath { get; set; }
        public string FileName { get; set; }
        public int x { get; set; }
        public int y { get; set; }
        public int w { get; set; }
        public int h { get; set; }
        public int ScreenX { get; set; }
        public int ScreenY { get; set; }
        public int ScreenW { get; set; }
        public int ScreenH { get; set; }
        public string Note { get; set; }
        public string FileDirectory { get; set; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string CreatorId { get; set; }
        public string CreatorName { get; set; }
    }
}
