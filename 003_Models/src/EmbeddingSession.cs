/*
 * Tracks one embedding session for a cassette: status, countdown, elapsed count, start time,
 * current user and batch.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using Utilities;

namespace Models
{
    public class EmbeddingSession : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string CassetteId { set; get; }
        /// <summary>
        /// New sessions begin in the COUNTING status unless set otherwise.
        /// </summary>
        public Constants.SESSION_STATUS Status { set; get; } = Constants.SESSION_STATUS.COUNTING;
        public int CountDownSecond { set; get; }
        public int CountTimePass { set; get; }
        /// <summary>
        /// StartTime is read back from storage as local time, not UTC.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime StartTime { set; get; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string CurrentUserId { set; get; }
        public string CurrentUserFullname { set; get; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string CassetteBatchId { set; get; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string UserId { set; get; }
    }
}
