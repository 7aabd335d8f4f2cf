/*
 * Storage collection requests through their lifecycle. They are created either from suggested item
 * ids or from a create request. Approval, denial, export and store calls each take the current
 * RequestStorageCollection plus the acting user's id and name, and return a
 * RequestStorageCollection. GetListByFilter returns response items, with the count coming back
 * through a ref total.
 */
using Models;
using Models.Request.Storage;
using Models.Response.Storage;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IRequestStorageCollectionRepository : IRepository<RequestStorageCollection>
    {
        RequestStorageCollection InitCollectionSuggestToStorage(List<string> itemIds, Constants.PathologyObject pathologyObject);
        RequestStorageCollection InitCollectionByRequest(CreateStorageCollection request, string userIdRequest, string userNameRequest);
        /// <summary>
        /// Approval and Export take the subset of item ids being acted on, while DenieApproval
        /// takes no item ids.
        /// </summary>
        RequestStorageCollection Approval(RequestStorageCollection data, List<string> itemIdsApproval, string userIdApproval, string userNameApproval);
        RequestStorageCollection Export(RequestStorageCollection data, List<string> itemIdsExport, string userIdExport, string userNameExport);
        RequestStorageCollection DenieApproval(RequestStorageCollection data, string userIdApproval, string userNameApproval);
        /// <summary>
        /// Store also takes a StoreStorageCollection request alongside the collection.
        /// </summary>
        RequestStorageCollection Store(RequestStorageCollection data, StoreStorageCollection request, string userIdApproval, string userNameApproval);
        List<GetItemsStorageResponse> GetListByFilter(StorageCollectionFilter request, ref int total);
    }
}
