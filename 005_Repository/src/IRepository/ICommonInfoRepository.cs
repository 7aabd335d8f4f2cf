using Models;

namespace Repository.IRepository
{
    /// <summary>
    /// Shared common info; only the generic operations.
    /// </summary>
    public interface ICommonInfoRepository : IRepository<CommonInfo>
    {
    }
}
