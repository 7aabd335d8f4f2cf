using Models;

namespace Repository.IRepository
{
    /// <summary>
    /// Upload tool codes; only the generic operations.
    /// </summary>
    public interface IUploadToolCodeRepository : IRepository<UploadToolCode>
    {
    }
}
