/*
 * Storage collection codes created by type.
 */
using Models;
using Utilities;

namespace Repository.IRepository
{
    public interface IStorageCollectionCodeRequestRepository : IRepository<StorageCollectionCodeRequest>
    {
        /// <summary>
        /// If no type is passed, the call uses STORAGE_COLLECTION_TYPE.AUTO.
        /// </summary>
        string CreateStorageCollectionCode(Constants.STORAGE_COLLECTION_TYPE storageCollectionType = Constants.STORAGE_COLLECTION_TYPE.AUTO);
    }
}
