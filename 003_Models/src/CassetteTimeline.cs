/*
 * Records one timeline entry for an object: the person in charge, the kind of time node and the
 * pathology stage.
 */
using MongoDB.Bson.Serialization.Attributes;
using Utilities;

namespace Models
{
    public class CassetteTimeline : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string ObjectId { get; set; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string PersonInChargeId { get; set; }
        public string PersonInChargeName { get; set; }
        public Constants.TimeNodeType TimeNodeType { get; set; }
        public Constants.PATHOLOGY_STAGE PathologyStage { get; set; }
    }
}
