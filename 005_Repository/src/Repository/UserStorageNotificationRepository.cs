/*
 * Reads one user's storage notifications a page at a time and builds bulk commands that change
 * only their read flag. GetListByFilter uses GetQuery to get a sorted queryable, narrows it to the
 * user, counts it, then pages it. The two Convert methods return UpdateOneModel objects instead of
 * writing, so a caller can send them in one bulk write.
 */
using System;
using System.Collections.Generic;
using Models;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using System.Linq;
using Repository.IRepository;
using Models.Request.StorageNotification;

namespace Repository.Repository
{
    public class UserStorageNotificationRepository : GenericRepository<UserStorageNotification>, IUserStorageNotificationRepository
    {
        public UserStorageNotificationRepository(IDatabaseContext context) : base(context)
        {
        }
        /// <summary>
        /// Mutates the filter it is given: a pageSize of 0 is rewritten in place, so the caller
        /// sees the new page and pageSize afterwards.
        /// </summary>
        public List<UserStorageNotification> GetListByFilter(StorageNotificationFilterRequest filter, string userId, ref int total)
        {
            var query = GetQuery(filter);
            // The user condition is added after sorting, so every sort option still applies only
            // to this user's rows.
            query = query.Where(en => en.UserId == userId);
            // total counts all of the user's matches before paging. Example: 45 matches with page
            // 2 and pageSize 20 gives total 45, Skip 20, Take 20.
            total = query.Count();
            if (filter.pageSize == 0)
            {
                // With 37 matches, pageSize becomes 37 and page 1, so all 37 come back. With none,
                // 10000 is used so that Take never receives 0.
                filter.pageSize = total > 0 ? total : 10000;
                filter.page = 1;
            }

            return query.Skip((filter.page - 1) * filter.pageSize).Take(filter.pageSize).ToList();
        }
        /// <summary>
        /// Only the first sort entry is read. A dir other than "asc", including null, sorts
        /// descending.
        /// </summary>
        public IMongoQueryable<UserStorageNotification> GetQuery(StorageNotificationFilterRequest request)
        {
            var queryResult = GetQueryable();
            string sortField = "";
            bool isSortAcsending = true;
            if (request.sort != null && request.sort.Length > 0)
            {
                sortField = request.sort[0].field;
                isSortAcsending = request.sort[0].dir == "asc";
            }

            if (string.IsNullOrEmpty(sortField))
            {
                // With no sort field, rows come newest first by Id.
                queryResult = queryResult.OrderByDescending(t => t.Id);
            }
            else
            {
                if (isSortAcsending)
                {
                    switch (sortField)
                    {
                        case "CreatedDate":
                            queryResult = queryResult.OrderBy(t => t.CreatedDate);
                            break;
                        // Only "CreatedDate" is recognised. Any other field name leaves the query
                        // with no ordering at all, not even the Id fallback.
                        default:
                            break;
                    }
                }
                else
                {
                    switch (sortField)
                    {
                        case "CreatedDate":
                            queryResult = queryResult.OrderByDescending(t => t.CreatedDate);
                            break;
                        default:
                            break;
                    }
                }
            }
            return queryResult;
        }
        public WriteModel<UserStorageNotification> ConvertNotifiToUpdateCommand(UserStorageNotification notifi)
        {
            // The match requires IsDeleted false, so a deleted notification is not updated even
            // when its Id matches.
            var filter = Builders<UserStorageNotification>.Filter.And(Builders<UserStorageNotification>.Filter.Eq(en => en.Id, notifi.Id), Builders<UserStorageNotification>.Filter.Eq(en => en.IsDeleted, false));
            // Only IsReaded is copied from the object, and every other field in it is ignored.
            var update = Builders<UserStorageNotification>.Update.Set(en => en.IsReaded, notifi.IsReaded);
            return new UpdateOneModel<UserStorageNotification>(filter, update);
        }
        /// <summary>
        /// Builds one model per notification, in list order. An empty list gives an empty list.
        /// </summary>
        public List<WriteModel<UserStorageNotification>> ConvertListNotifiToUpdateCommand(List<UserStorageNotification> lstNotifi)
        {
            List<WriteModel<UserStorageNotification>> commandAsModels = new List<WriteModel<UserStorageNotification>>();
            foreach (var notifi in lstNotifi)
            {
                commandAsModels.Add(ConvertNotifiToUpdateCommand(notifi));
            }
            return commandAsModels;
        }
    }
}
