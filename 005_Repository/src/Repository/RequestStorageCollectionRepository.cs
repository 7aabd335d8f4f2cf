/*
 * Builds storage requests for pathology items and moves them through their statuses. The Init
 * methods create RequestStorageCollection objects with a code from the code-request repository and
 * a fresh id, but do not store them. Approval, Export, DenieApproval and Store only change fields
 * on the object they receive and return it, so persistence is left to the caller. GetListByFilter
 * counts and pages the sorted query from GetQuery and maps it to summary rows.
 */
using Models;
using Models.Request.Storage;
using Models.Response.Storage;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using static Utilities.Constants;

namespace Repository.Repository
{
    public class RequestStorageCollectionRepository : GenericRepository<RequestStorageCollection>, IRequestStorageCollectionRepository
    {
        private readonly IStorageCollectionCodeRequestRepository _storageCollectionCodeRequestRepository;
        public RequestStorageCollectionRepository(IDatabaseContext context, IStorageCollectionCodeRequestRepository storageCollectionCodeRequestRepository) : base(context)
        {
            _storageCollectionCodeRequestRepository = storageCollectionCodeRequestRepository;
        }

        /// <summary>
        /// A suggestion starts in Initialize with no requester, expiry or approver;
        /// InitCollectionByRequest adds the requester afterwards.
        /// </summary>
        public RequestStorageCollection InitCollectionSuggestToStorage(List<string> itemIds, PathologyObject pathologyObject)
        {
            var newRequestStorageCollection = new RequestStorageCollection()
            {
                Code = _storageCollectionCodeRequestRepository.CreateStorageCollectionCode(STORAGE_COLLECTION_TYPE.SuggestionToStorage),
                StorageCollectionType = STORAGE_COLLECTION_TYPE.SuggestionToStorage,
                PathologyObject = pathologyObject,
                ItemIds = itemIds,
                RequestStorageStatus = REQUEST_STORAGE_STATUS.Initialize,
            };
            // The id is assigned here because nothing in this class adds the object to the store.
            newRequestStorageCollection.SetNewId();
            return newRequestStorageCollection;
        }

        public RequestStorageCollection InitCollectionByRequest(CreateStorageCollection request, string userIdRequest, string userNameRequest)
        {
            // A suggestion request keeps only the request's item ids and pathology object and
            // drops its expiry, time unit, note, files and receiver. Every other type starts in
            // PendingPermission with no approver.
            if (request.StorageCollectionType == STORAGE_COLLECTION_TYPE.SuggestionToStorage)
            {
                var newData = InitCollectionSuggestToStorage(request.ItemIds, request.PathologyObject);
                newData.RequestPersonId = userIdRequest;
                newData.RequestPersonName = userNameRequest;
                return newData;
            }
            var newRequestStorageCollection = new RequestStorageCollection()
            {
                Code = _storageCollectionCodeRequestRepository.CreateStorageCollectionCode(request.StorageCollectionType),
                StorageCollectionType = request.StorageCollectionType,
                ExpireTime = request.ExpireTime,
                TimeUnit = request.TimeUnit,
                ReceivePersonName = request.ReceivePersonName,
                RequestPersonId = userIdRequest,
                RequestPersonName = userNameRequest,
                Note = request.Note,
                Files = request.Files,
                PathologyObject = request.PathologyObject,
                ItemIds = request.ItemIds,
                RequestStorageStatus = REQUEST_STORAGE_STATUS.PendingPermission,
                ApprovalPersonId = null,
                ApprovalPersonName = null,
            };
            newRequestStorageCollection.SetNewId();
            return newRequestStorageCollection;
        }

        /// <summary>
        /// Marks the request Stored with the approver and the current local time. ItemActiveIds
        /// becomes the given list itself, and approved ids not yet in ItemIds are appended once
        /// each. With ItemIds [a, b] and approval [b, c], ItemIds becomes [a, b, c] and
        /// ItemActiveIds [b, c].
        /// </summary>
        public RequestStorageCollection Approval(RequestStorageCollection data, List<string> ItemIdsApproval, string userIdApproval, string userNameApproval)
        {
            data.ApprovalPersonId = userIdApproval;
            data.ApprovalPersonName = userNameApproval;
            data.ApprovalDate = DateTime.Now;
            data.RequestStorageStatus = REQUEST_STORAGE_STATUS.Stored;
            data.ItemActiveIds = ItemIdsApproval;
            data.ItemIds.AddRange(data.ItemActiveIds.Except(data.ItemIds).ToList());
            return data;
        }

        /// <summary>
        /// Records the approver and the Exported status with the given active ids, but leaves
        /// ApprovalDate and ItemIds unchanged.
        /// </summary>
        public RequestStorageCollection Export(RequestStorageCollection data, List<string> ItemIdsExport, string userIdApproval, string userNameApproval)
        {
            data.ApprovalPersonId = userIdApproval;
            data.ApprovalPersonName = userNameApproval;
            data.RequestStorageStatus = REQUEST_STORAGE_STATUS.Exported;
            data.ItemActiveIds = ItemIdsExport;
            return data;
        }

        /// <summary>
        /// A refusal clears ItemActiveIds to a new empty list and leaves ItemIds and ApprovalDate
        /// as they were.
        /// </summary>
        public RequestStorageCollection DenieApproval(RequestStorageCollection data, string userIdApproval, string userNameApproval)
        {
            data.ApprovalPersonId = userIdApproval;
            data.ApprovalPersonName = userNameApproval;
            data.RequestStorageStatus = REQUEST_STORAGE_STATUS.RefuseToStore;
            data.ItemActiveIds = new List<string>();
            return data;
        }

        /// <summary>
        /// Store sets the status to Stored, with the storage period and the approver.
        /// </summary>
        public RequestStorageCollection Store(RequestStorageCollection data, StoreStorageCollection request, string userIdApproval, string userNameApproval)
        {
            // Unlike Approval, this sets neither ApprovalDate nor ItemActiveIds.
            data.ExpireTime = request.ExpireTime;
            data.TimeUnit = request.TimeUnit;
            data.ApprovalPersonId = userIdApproval;
            data.ApprovalPersonName = userNameApproval;
            data.RequestStorageStatus = REQUEST_STORAGE_STATUS.Stored;
            return data;
        }

        public List<GetItemsStorageResponse> GetListByFilter(StorageCollectionFilter filter, ref int total)
        {
            var query = GetQuery(filter);
            // total counts every matching document before paging and is returned through ref.
            total = query.Count();
            // A pageSize of 0 means all rows on one page. With 37 matches, pageSize becomes 37 and
            // page 1; with none, it becomes 10000. The filter object is changed in place.
            if (filter.pageSize == 0)
            {
                filter.pageSize = (total) > 0 ? total : 10000;
                filter.page = 1;
            }
            // Page numbers start at 1, so page 3 with pageSize 20 skips 40 documents and takes the
            // next 20.
            var entities = query.Skip((filter.page - 1) * filter.pageSize).Take(filter.pageSize).ToList();
            var response = new List<GetItemsStorageResponse>();
            foreach (var entity in entities)
            {
                // NumItems counts ItemIds, which after Approval also holds approved ids that were
                // not in the original request.
                var item = new GetItemsStorageResponse()
                {
                    Id = entity.Id,
                    Code = entity.Code,
                    RequestPersonId = entity.RequestPersonId,
                    RequestPersonName = entity.RequestPersonName,
                    CreatedDate = entity.CreatedDate,
                    PathologyObject = entity.PathologyObject,
                    RequestStorageStatus = entity.RequestStorageStatus,
                    StorageCollectionType = entity.StorageCollectionType,
                    NumItems = entity.ItemIds.Count(),
                };
                response.Add(item);
            }

            return response;
        }

        /// <summary>
        /// Only the first sort entry is used. With no sort field the query is ordered by Id
        /// descending. dir must be exactly "asc" to sort ascending, and any column other than
        /// CreatedDate adds no ordering.
        /// </summary>
        public IMongoQueryable<RequestStorageCollection> GetQuery(StorageCollectionFilter request)
        {
            var query = GetQueryable();

            string column = "";
            bool asc = true;
            if (request.sort != null && request.sort.Length > 0)
            {
                column = request.sort[0].field;
                asc = request.sort[0].dir == "asc";
            }

            if (string.IsNullOrEmpty(column))
            {
                query = query.OrderByDescending(t => t.Id);
            }
            else
            {
                if (asc)
                {
                    if (column == "CreatedDate")
                        query = query.OrderBy(t => t.CreatedDate);
                }
                else
                {
                    if (column == "CreatedDate")
                        query = query.OrderByDescending(t => t.CreatedDate);
                }
            }

            return query;
        }
    }
}
