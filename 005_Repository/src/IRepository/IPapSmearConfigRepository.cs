using Models;

namespace Repository.IRepository
{
    /// <summary>
    /// Pap smear settings; only the generic operations.
    /// </summary>
    public interface IPapSmearConfigRepository : IRepository<PapSmearConfig>
    {
    }
}
