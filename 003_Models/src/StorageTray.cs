/*
 * Describes a storage tray for one kind of pathology object, with a start and end code, a sort
 * setting and the ObjectId list of its sections. The section list starts empty.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using Models.Common;
using static Utilities.Constants;

namespace Models
{
    public class StorageTray : MongoObject
    {
        public PathologyObject PathologyObject { get; set; }
        public string StartCode { get; set; }
        public string EndCode { get; set; }
        public DataSortCode DataSortCode { get; set; }

        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> StorageTraySectionIds { get; set; } = new List<string>();
    }
}
