/*
 * Auto-upload objects fetched by user id or by connection id.
 */
using Models;
using Models.ItemView;

namespace Repository.IRepository
{
    public interface IAutoUploadRepository : IRepository<AutoUploadObject>
    {
        AutoUploadObject GetObjectByUserId(string userId);

        AutoUploadObject GetObjectByConnectionId(string ConnectionId);
    }
}
