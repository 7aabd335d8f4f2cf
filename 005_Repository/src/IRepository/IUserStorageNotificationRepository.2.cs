using Models;
using Models.Request.StorageNotification;
using MongoDB.Driver;
using System.Collections.Generic;

namespace Repository.IRepository
{
    /// <summary>
    /// Storage notifications for each user.
    /// </summary>
    public interface IUserStorageNotificationRepository : IRepository<UserStorageNotification>
    {
        /// <summary>
        /// total is passed by ref, so the caller must assign it first.
        /// </summary>
        List<UserStorageNotification> GetListByFilter(StorageNotificationFilterRequest requset, string userId, ref int total);

        /// <summary>
        /// Only builds the command. The caller runs it through BulkWrite.
        /// </summary>
        WriteModel<UserStorageNotification> ConvertNotifiToUpdateCommand(UserStorageNotification notifi);

        List<WriteModel<UserStorageNotification>> ConvertListNotifiToUpdateCommand(List<UserStorageNotification> lstNotifi);
    }
}
