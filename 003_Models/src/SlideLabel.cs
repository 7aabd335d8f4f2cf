/*
 * Records a user's label on a slide, with both ids stored as ObjectId; Approved starts as
 * LabelSlideStatus.Approved on new instances.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using static Utilities.Constants;

namespace Models
{
    public class SlideLabel : MongoObject
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string SlideId { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string UserId { get; set; }//Bác sỹ
        public LabelSlideStatus Approved { get; set; } = LabelSlideStatus.Approved; 
    }
}
