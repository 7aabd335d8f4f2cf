/*
 * Request linking one object, by id, to a storage collection.
 */
namespace Models.Request.Storage
{
    public class AssignStorageCollection
    {
        public string ObjectId { get; set; }
        public string StorageCollectionId { get; set; }
    }
}
