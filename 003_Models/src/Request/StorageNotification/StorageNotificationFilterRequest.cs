/*
 * Page number, page size and sort order for listing storage notifications.
 */
namespace Models.Request.StorageNotification
{
    public class StorageNotificationFilterRequest
    {
        public int page { get; set; }
        public int pageSize { get; set; }
        public RequestSort[] sort { get; set; }
    }
}
