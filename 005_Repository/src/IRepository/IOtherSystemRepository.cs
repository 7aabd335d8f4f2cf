using Models;

namespace Repository.IRepository
{
    /// <summary>
    /// Other systems; only the generic operations.
    /// </summary>
    public interface IOtherSystemRepository : IRepository<OtherSystem>
    {
    }
}
