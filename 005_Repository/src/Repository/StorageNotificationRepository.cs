/*
 * Builds one StorageNotification from a RequestStorageCollection and sends it to recipients as
 * UserStorageNotification records. The four Is... checks classify the notification by its
 * PathologyObject and RequestStorageStatus. Notifi tries them in order to pick either a role,
 * whose users come from the users repository, or the requesting user alone. The notification is
 * saved through the base GenericRepository first. Its recipient links are then saved through the
 * injected user-notification repository, and each link carries the notification's Id.
 */
using System.Collections.Generic;
using System.Linq;
using Models;
using Utilities;
using log4net;
using Repository.IRepository;

namespace Repository.Repository
{
    public class StorageNotificationRepository : GenericRepository<StorageNotification>, IStorageNotificationRepository
    {
        private readonly IUserStorageNotificationRepository _userStorageNotificationRepository;
        private readonly IUsersRepository _usersRepository;

        public StorageNotificationRepository(IUserStorageNotificationRepository userStorageNotificationRepository,
                                            IUsersRepository usersRepository,
                                            IDatabaseContext context) : base(context)
        {
            _userStorageNotificationRepository = userStorageNotificationRepository;
            _usersRepository = usersRepository;
        }

        #region Check

        /// <summary>
        /// True only for a KHOI object whose status is APPROVING; Notifi then sends the request to
        /// the matching approver role.
        /// </summary>
        public bool IsSendNotifiToUserApprovalSpecimen(StorageNotification storageNotification)
        {
            if (storageNotification.PathologyObject == Constants.PathologyObject.KHOI
                && storageNotification.RequestStorageStatus == Constants.REQUEST_STORAGE_STATUS.APPROVING)
                return true;
            return false;
        }

        /// <summary>
        /// Same test as above, for the CASSETTE object.
        /// </summary>
        public bool IsSendNotifiToUserApprovalCassette(StorageNotification storageNotification)
        {
            if (storageNotification.PathologyObject == Constants.PathologyObject.CASSETTE
                && storageNotification.RequestStorageStatus == Constants.REQUEST_STORAGE_STATUS.APPROVING)
                return true;
            return false;
        }

        /// <summary>
        /// Same test again, for the LAM object.
        /// </summary>
        public bool IsSendNotifiToUserApprovalSlide(StorageNotification storageNotification)
        {
            if (storageNotification.PathologyObject == Constants.PathologyObject.LAM
                && storageNotification.RequestStorageStatus == Constants.REQUEST_STORAGE_STATUS.APPROVING)
                return true;
            return false;
        }

        /// <summary>
        /// True for APPROVED or DENIED, whatever the object; Notifi then sends the notification
        /// back to the user passed as fromUserId.
        /// </summary>
        public bool IsSendNotifiToUserRequest(StorageNotification storageNotification)
        {
            if (storageNotification.RequestStorageStatus == Constants.REQUEST_STORAGE_STATUS.APPROVED
                || storageNotification.RequestStorageStatus == Constants.REQUEST_STORAGE_STATUS.DENIED)
                return true;
            return false;
        }

        #endregion


        public void Notifi(RequestStorageCollection collection, string fromUserId, string fromUserName)
        {
            StorageNotification storageNotification = new StorageNotification();
            // The Id is set before saving because each recipient link built below copies it into
            // NotificationId.
            storageNotification.SetNewId();
            storageNotification.StorageCollectionType = collection.StorageCollectionType;
            storageNotification.PathologyObject = collection.PathologyObject;
            storageNotification.RequestStorageStatus = collection.RequestStorageStatus;
            storageNotification.FromUserId = fromUserId;
            storageNotification.FromUserName = fromUserName;
            storageNotification.CollectionId = collection.Id;

            List<string> userIds = new List<string>();
            // The checks run in order and the first match wins. An APPROVING request for a KHOI,
            // CASSETTE or LAM object gets one of three role names. APPROVED, DENIED, or any status
            // that matches none of the checks, leaves role null.
            string role = null;
            if (IsSendNotifiToUserApprovalSpecimen(storageNotification))
                role = "Phê duyệt xuất kho bệnh phẩm";
            else if (IsSendNotifiToUserApprovalCassette(storageNotification))
                role = "Phê duyệt xuất kho cassette";
            else if (IsSendNotifiToUserApprovalSlide(storageNotification))
                role = "Phê duyệt xuất kho lam kính";
            else if (IsSendNotifiToUserRequest(storageNotification))
                role = null;

            // With no role, the only recipient is fromUserId, so a decision on a request goes back
            // to that single user. With a role, every user id the users repository returns for
            // that role is notified.
            if (role != null)
                userIds = _usersRepository.GetUserIdsByRole(role);
            else
                userIds.Add(fromUserId);

            List<UserStorageNotification> userStorageNotifications = new List<UserStorageNotification>();
            foreach (var userId in userIds)
            {
                UserStorageNotification userStorageNotification = new UserStorageNotification();
                userStorageNotification.UserId = userId;
                userStorageNotification.NotificationId = storageNotification.Id;
                userStorageNotifications.Add(userStorageNotification);
            }

            // The notification is stored before its links. AddMany is skipped when the role lookup
            // returned no users, which leaves the notification stored with no recipients.
            storageNotification = Add(storageNotification);
            if (userStorageNotifications.Any())
            {
                _userStorageNotificationRepository.AddMany(userStorageNotifications);
            }
            log.Info($"Notifi success for NotificationId: {storageNotification.Id}");
        }
        private static readonly ILog log = LogManager.GetLogger(typeof(StorageNotificationRepository));
    }
}
