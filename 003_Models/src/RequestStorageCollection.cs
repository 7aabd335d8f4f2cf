using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using static Utilities.Constants;

namespace Models
{
    public class RequestStorageCollection : MongoObject
    {
        public string Code { get; set; }
        public STORAGE_COLLECTION_TYPE StorageCollectionType { get; set; }
        public int? ExpireTime { get; set; }
        public TimeUnit? TimeUnit { get; set; }
        public string ReceivePersonName { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string RequestPersonId { get; set; }
        public string RequestPersonName { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Lists start empty, so a document lacking these fields reads back with an empty list
        /// rather than null.
        /// </summary>
        public List<string> Files { get; set; } = new List<string>();
        public PathologyObject PathologyObject { get; set; }
        // Trang thai yeu cau
        public REQUEST_STORAGE_STATUS RequestStorageStatus { get; set; }

        // These are use for approval process
        [BsonRepresentation(BsonType.ObjectId)]
        public string ApprovalPersonId { get; set; }
        public string ApprovalPersonName { get; set; }
        /// <summary>
        /// Stored as UTC and returned as local time.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? ApprovalDate { get; set; }
        /// <summary>
        /// For storage box
        /// </summary>
        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> ItemIds { get; set; } = new List<string>(); // Danh sach cac rack bao gom cac section va tray
        /// <summary>
        /// Not stored as ObjectId, so it can hold codes as well as ids, while every ItemIds entry
        /// must be a valid ObjectId string.
        /// </summary>
        public List<string> ItemActiveIds { get; set; } = new List<string>(); // Danh sach id hoc Code cac rack duoc duyet
    }
}
