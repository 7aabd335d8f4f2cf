using System;
using static Utilities.Constants;

namespace Models.Response.Storage
{
    /// <summary>
    /// One storage request as listed, with the number of items it holds.
    /// </summary>
    public class GetItemsStorageResponse
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string RequestPersonId { get; set; }
        public string RequestPersonName { get; set; }
        public DateTime CreatedDate { get; set; }
        public PathologyObject PathologyObject { get; set; }
        public REQUEST_STORAGE_STATUS RequestStorageStatus { get; set; }
        public STORAGE_COLLECTION_TYPE StorageCollectionType { get; set; }
        public int NumItems { get; set; }
    }
}
