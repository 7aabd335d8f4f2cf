/*
 * Upload tool tokens looked up by user id or by connection id.
 */
using Models;
using Utilities;

namespace Repository.IRepository
{
    public interface IUploadToolTokenRepository: IRepository<UploadToolToken>
    {
        UploadToolToken GetByUserId(string userId);
        UploadToolToken GetByConnectionId(string connectionId);
    }
}
