/*
 * Stored order type with its pathology technique, processing options such as decalcification,
 * smear and agar gel, an estimate interval and a linked mark type.
 */
using Models;
using MongoDB.Bson.Serialization.Attributes;
using static Utilities.Constants;

namespace Models
{
    public class OrderType : MongoObject
    {
        public string Name { get; set; }
        public bool IsDisabled { get; set; }
        /// <summary>
        /// Stored as an ObjectId, so it must be null or a valid ObjectId string.
        /// </summary>
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string MarkTypeId { get; set; }
        public PathologyTechnique PathologyType { get; set; }
        public int IntervalEstimate { set; get; }
        public DecalcificationType DecalcificationType { get; set; }
        public SmearType SmearType { get; set; }
        public bool IsAgarGel { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Defaults to From.DPS when a record does not set it.
        /// </summary>
        public string OrderTypeFrom { get; set; } = From.DPS; //From
    }
}
