/*
 * Empty request body for asking for a storage code; it carries no fields.
 */
namespace Models.Request.StorageCode
{
    public class RequestStorageCodeRequest
    {
    }
}
