/*
 * Request naming the storage collection whose approval is denied.
 */
namespace Models.Request.Storage
{
    public class DenieApprovalStorageCollection
    {
        public string StorageCollectionId { get; set; }
    }
}
