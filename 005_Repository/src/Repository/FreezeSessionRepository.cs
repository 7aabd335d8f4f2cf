using Models;
using Repository.IRepository;

namespace Repository.Repository
{
    /// <summary>
    /// Thin repository for freeze sessions; all storage behaviour comes from GenericRepository.
    /// </summary>
    public class FreezeSessionRepository : GenericRepository<FreezeSession>, IFreezeSessionRepository
    {
        public FreezeSessionRepository(IDatabaseContext context) : base(context)
        {
        }
    }
}
