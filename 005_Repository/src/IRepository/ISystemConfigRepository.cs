using Models;

namespace Repository.IRepository
{
    /// <summary>
    /// System configuration; only the generic operations.
    /// </summary>
    public interface ISystemConfigRepository : IRepository<SystemConfig>
    {
    }
}
