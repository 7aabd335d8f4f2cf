using MongoDB.Bson.Serialization.Attributes;
using System;
using static Utilities.Constants;

namespace Models
{
    /// <summary>
    /// Storage collection code request - yêu cầu tạo code cho storage collecton
    /// </summary>
    public class StorageCollectionCodeRequest : MongoObject
    {
        /// <summary>
        /// Nullable here, unlike in StorageCodeRequest, so a request may carry no part of day.
        /// </summary>
        public PartOfDay? PartOfDay { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime Date { get; set; }
        public int Increment { get; set; }
        public STORAGE_COLLECTION_TYPE StorageCollectionType { get; set; }
    }
}
