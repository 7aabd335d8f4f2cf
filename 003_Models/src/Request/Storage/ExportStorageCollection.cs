/*
 * Names a storage collection and the item ids exported from it; the list starts empty.
 */
using System.Collections.Generic;

namespace Models.Request.Storage
{
    public class ExportStorageCollection
    {
        public string StorageCollectionId { get; set; }
        public List<string> ItemExportIds { get; set; } = new List<string>();
    }
}
