/*
 * Names a storage collection and the item ids approved in it; the list starts empty, not null.
 */
using System.Collections.Generic;

namespace Models.Request.Storage
{
    public class ApprovalStorageCollection
    {
        public string StorageCollectionId { get; set; }
        public List<string> ItemApprovelIds { get; set; } = new List<string>();
    }
}
