using System.Collections.Generic;
using Models;
using MongoDB.Driver;
using Models.Request.StorageNotification;

namespace Repository.IRepository
{
    /// <summary>
    /// Per-user notification paging and builders for bulk read-flag updates.
    /// </summary>
    public interface IUserStorageNotificationRepository : IRepository<UserStorageNotification>
    {
        /// <summary>
        /// Results are limited to userId. A pageSize of 0 returns all of that user's rows.
        /// </summary>
        List<UserStorageNotification> GetListByFilter(StorageNotificationFilterRequest filter, string userId, ref int total);
        WriteModel<UserStorageNotification> ConvertNotifiToUpdateCommand(UserStorageNotification notifi);
        /// <summary>
        /// Returns one update per notification; only IsReaded is written.
        /// </summary>
        List<WriteModel<UserStorageNotification>> ConvertListNotifiToUpdateCommand(List<UserStorageNotification> listNotifi);
    }
}
