using System.Collections.Generic;
using Models;
using MongoDB.Driver;
using Models.Request.StorageNotification;

namespace Repository.IRepository
{
    /// <summary>
    /// Per-user notification paging and builders for bulk read-flag updates.
    /// Storage notifications for each user.
    /// </summary>
    public interface IUserStorageNotificationRepository : IRepository<UserStorageNotification>
    {
        /// <summary>
        /// Results are limited to userId. A pageSize of 0 returns all of that user's rows.
        /// total is passed by ref, so the caller must assign it first.
        /// </summary>
        List<UserStorageNotification> GetListByFilter(StorageNotificationFilterRequest filter, string userId, ref int total);
        /// <summary>
        /// Only builds the command. The caller runs it through BulkWrite.
        /// </summary>
        WriteModel<UserStorageNotification> ConvertNotifiToUpdateCommand(UserStorageNotification notifi);
        /// <summary>
        /// Returns one update per notification; only IsReaded is written.
        /// </summary>
        List<WriteModel<UserStorageNotification>> ConvertListNotifiToUpdateCommand(List<UserStorageNotification> listNotifi);
    }
}
