/*
 * Describes a new storage collection: its type, an optional expiry (amount plus time unit),
 * receiver name, note, files, a pathology object and item ids.
 */
using System.Collections.Generic;
using static Utilities.Constants;

namespace Models.Request.Storage
{
    public class CreateStorageCollection
    {
        public STORAGE_COLLECTION_TYPE StorageCollectionType { get; set; }
        /// <summary>
        /// Nullable together with TimeUnit, so the expiry can be left out here, unlike in
        /// StoreStorageCollection.
        /// </summary>
        public int? ExpireTime { get; set;}
        public TimeUnit? TimeUnit { get; set; }
        public string ReceivePersonName { get; set; }
        public string Note { get; set; }
        public List<string> Files { get; set; }
        public PathologyObject PathologyObject { get; set; }
        public List<string> ItemIds { get; set; }
    }
}
