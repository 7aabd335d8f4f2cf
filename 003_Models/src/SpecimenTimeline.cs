/*
 * Logs one timeline event for an object referenced by ObjectId: the person in charge, the kind of
 * time node and the pathology stage.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using static Utilities.Constants;

namespace Models
{
    public class SpecimenTimeline : MongoObject
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string ObjectId { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string PersonInChargeId { get; set; }
        public string PersonInChargeName { get; set; }
        public TimeNodeType TimeNodeType { get; set; }
        public PATHOLOGY_STAGE PathologyStage { get; set; }
    }
}
