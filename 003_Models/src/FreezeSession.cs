/*
 * Tracks one freeze session for a study across a list of cassettes, with user, timing, status and
 * batch.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using Utilities;

namespace Models
{
    public class FreezeSession : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string StudyId { set; get; }
        /// <summary>
        /// Each cassette id in the list is stored as an ObjectId.
        /// </summary>
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public List<string> CassetteIds { set; get; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string UserId { set; get; }
        public string UserFullName { set; get; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime StartTime { set; get; }
        /// <summary>
        /// CompletedTime stays null until a completion time is set; like StartTime, it is read back
        /// as local time.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? CompletedTime { set; get; }
        /// <summary>
        /// ExpectedTime is optional and may stay null.
        /// </summary>
        public int? ExpectedTime { set; get; }
        public int CountTimePass { set; get; }
        public Constants.SESSION_STATUS Status { set; get; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string CassetteBatchId { set; get; }
        public string CassetteBatchCode { set; get; }
    }
}
