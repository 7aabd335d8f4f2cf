/*
 * Sends a storage notification for a collection from a given user.
 */
using Models;

namespace Repository.IRepository
{
    public interface IStorageNotificationRepository : IRepository<StorageNotification>
    {
        void Notifi(RequestStorageCollection collection, string fromUserId, string fromUserName);
    }
}
