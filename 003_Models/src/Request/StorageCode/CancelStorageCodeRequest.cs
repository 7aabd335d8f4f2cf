/*
 * Request carrying the storage code to cancel.
 */
namespace Models.Request.StorageCode
{
    public class CancelStorageCodeRequest
    {
        public string Code { get; set; }
    }
}
