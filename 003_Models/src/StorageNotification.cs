/*
 * Describes a notification about a storage collection request: its collection type, pathology
 * object, request status, sender and collection id. CollectionId is stored as ObjectId, while
 * FromUserId stays a plain string.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using System.Linq;
using static Utilities.Constants;

namespace Models
{
    public class StorageNotification : MongoObject
    {
        public STORAGE_COLLECTION_TYPE StorageCollectionType { get; set; }
        public PathologyObject PathologyObject { get; set; }
        //from request status
        public REQUEST_STORAGE_STATUS RequestStorageStatus { get; set; }
        public string FromUserId { get; set; }
        public string FromUserName { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string CollectionId { get; set; }
    }
}
